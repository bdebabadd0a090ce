using System.Xml.Serialization;

namespace EvtaRix.DataLayer
{
    /// <summary>
    /// One placed part of a CAD program, as stored in the .plx file. Positions are in microns, Y up;
    /// the orientation is in degrees. The extended properties are stored in the .eplx file.
    /// </summary>
    public class Component
    {
        public string DeviceType { get; set; } = "";
        public string Machine { get; set; } = "";
        public string Shape { get; set; } = "";
        public string PartNumber { get; set; } = "";
        public string ReferenceDesignator { get; set; } = "";
        public string ReferenceDesignator2 { get; set; } = "";
        public int X { get; set; }
        public int Y { get; set; }
        public int Orientation { get; set; }

        [XmlIgnore]
        public ExtendProperties ExtendProperties { get; set; } = new ExtendProperties();
    }
}
