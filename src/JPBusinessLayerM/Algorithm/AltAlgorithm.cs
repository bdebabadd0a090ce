using System.Xml.Serialization;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// An alternate of an algorithm: another algorithm the engine may inspect the same parts
    /// with, and its entry in the database's alternate list.
    /// </summary>
    public class AltAlgorithm
    {
        public AltAlgorithm(Algorithm algo, AlternateAlgo altFile)
        {
            Algo = algo;
            AltFile = altFile;
        }

        public Algorithm Algo { get; private set; }

        public AlternateAlgo AltFile { get; private set; }

        public bool IsIdentical(AltAlgorithm altAlgo)
        {
            return Algo.IsIdentical(altAlgo.Algo);
        }
    }

    /// <summary>
    /// An entry of a database's alternate list: the algorithm DeviceName has the alternate
    /// AlternateDeviceName.
    /// </summary>
    public class AlternateAlgo
    {
        [XmlAttribute]
        public string DeviceName { get; set; }

        [XmlAttribute]
        public string AlternateDeviceName { get; set; }
    }
}
