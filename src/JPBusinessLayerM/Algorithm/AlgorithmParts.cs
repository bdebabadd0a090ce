using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// The engine's classic parameter arrays of an algorithm; each has the size the compare view
    /// reads (Body 6, Search 2: width and height in microns, ...).
    /// </summary>
    public class LegacyParameter
    {
        public int[] Body { get; set; } = new int[6];
        public int[] Search { get; set; } = new int[2];
        public int[] Bound { get; set; } = new int[3];
        public int[] Leads { get; set; } = new int[6];
        public int[] NumPins { get; set; } = new int[4];
        public int[] Thresh { get; set; } = new int[10];
        public int[] Pads { get; set; } = new int[6];
        public int[] Filter { get; set; } = new int[4];
        public int[] Camdata { get; set; } = new int[4];
        public int?[] Orient0 { get; set; } = new int?[13];
        public int?[] Paste { get; set; } = new int?[7];
        public int?[] Colour { get; set; } = new int?[9];
        public int?[] Generalp { get; set; } = new int?[6];
        public int?[] Extrap { get; set; } = new int?[8];
        public int?[] Alocationp { get; set; } = new int?[3];
        public int?[] Info3D { get; set; } = new int?[12];
        public int?[] Joint3D { get; set; } = new int?[10];
        public int?[] Cr3D { get; set; } = new int?[5];

        /// <summary>
        /// Whether every array holds the same values.
        /// </summary>
        internal bool IsIdentical(LegacyParameter legacy)
        {
            return GetType().GetProperties().All(p =>
                ((IEnumerable)p.GetValue(this)).Cast<object>().SequenceEqual(((IEnumerable)p.GetValue(legacy)).Cast<object>()));
        }
    }

    /// <summary>
    /// One named XML block of an algorithm's parameters.
    /// </summary>
    public class AlgoXmlPair
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The block's content: XML text.
        /// </summary>
        [XmlText]
        public string Xml { get; set; }

        /// <summary>
        /// The block as the element Name around its content, indented when indent is set.
        /// </summary>
        public string Serialize(bool indent)
        {
            XElement element = XElement.Parse("<" + Name + ">" + Xml + "</" + Name + ">");
            return element.ToString(indent ? SaveOptions.None : SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The block on one line, without the white space between its elements.
        /// </summary>
        public string SerializeNoSpace()
        {
            return Serialize(false);
        }
    }

    /// <summary>
    /// The component images saved with an algorithm (files named ..._RefDes).
    /// </summary>
    public class AlgorithmImage
    {
        public List<string> AlgorithmImagePathList { get; set; } = new List<string>();
    }
}
