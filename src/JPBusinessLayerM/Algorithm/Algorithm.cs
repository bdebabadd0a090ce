using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// An inspection algorithm (a device type) of an algorithm database, mapped onto components by
    /// device type or part number. Its OCV checks and alternates are algorithms of their own,
    /// stored beside it under their own device names (see DatabaseFile).
    /// </summary>
    public class Algorithm
    {
        #region Private Members

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Algorithm));

        #endregion

        #region Constructor

        public Algorithm()
        {
            DeviceName = "";
            UserPartNum = new List<string>();
            Legacy = new LegacyParameter();
            AlgoXmlPairList = new List<AlgoXmlPair>();
            OtherXmlList = new List<AlgoXmlPair>();
            AlgorithmImage = new AlgorithmImage();
            OcvNames = new List<string>();
            OcvAlgorithms = new Dictionary<string, OcvAlgorithm>();
            AlternateAlgorithms = new Dictionary<string, AltAlgorithm>();
            IsSelected = true;
        }

        #endregion

        #region Public Properties

        [XmlAttribute]
        public string DeviceName { get; set; }

        /// <summary>
        /// The part numbers inspected with this algorithm.
        /// </summary>
        public List<string> UserPartNum { get; set; }

        [XmlIgnore]
        public string UserPartNumConcat
        {
            get { return string.Join(", ", UserPartNum); }
        }

        /// <summary>
        /// Whether a library writer takes this algorithm as a new one; set by default.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// How a device conflict writer stores this algorithm's OCV checks: 0 under their default
        /// OCV names (AlgoDatabaseManager.OcvPrefix + name + OcvPostfix), 1 under their own names,
        /// overwriting the library's.
        /// </summary>
        [XmlIgnore]
        public int OcvOptionFlag { get; set; }

        public LegacyParameter Legacy { get; set; }

        public List<AlgoXmlPair> AlgoXmlPairList { get; set; }

        public List<AlgoXmlPair> OtherXmlList { get; set; }

        public AlgorithmImage AlgorithmImage { get; set; }

        /// <summary>
        /// The device names of the OCV checks, as the file holds them (OcvAlgorithms once loaded).
        /// </summary>
        public List<string> OcvNames { get; set; }

        /// <summary>
        /// The OCV checks by device name.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, OcvAlgorithm> OcvAlgorithms { get; private set; }

        /// <summary>
        /// The alternates by device name.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, AltAlgorithm> AlternateAlgorithms { get; private set; }

        /// <summary>
        /// Width of the search window (Legacy.Search[0]), in microns.
        /// </summary>
        [XmlIgnore]
        public int SearchWidth
        {
            get { return Legacy.Search[0]; }
        }

        /// <summary>
        /// Height of the search window (Legacy.Search[1]), in microns.
        /// </summary>
        [XmlIgnore]
        public int SearchHeight
        {
            get { return Legacy.Search[1]; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Whether both inspect alike: the same legacy parameters and XML blocks. Names, part
        /// numbers, OCV checks and alternates are not compared.
        /// </summary>
        public bool IsIdentical(Algorithm algo)
        {
            return Legacy.IsIdentical(algo.Legacy)
                && AlgoXmlPairList.Select(p => p.SerializeNoSpace()).SequenceEqual(algo.AlgoXmlPairList.Select(p => p.SerializeNoSpace()))
                && OtherXmlList.Select(p => p.SerializeNoSpace()).SequenceEqual(algo.OtherXmlList.Select(p => p.SerializeNoSpace()));
        }

        /// <summary>
        /// A copy of this algorithm's own data; the copy shares the OCV and alternate algorithms.
        /// </summary>
        public Algorithm Clone()
        {
            Algorithm clone;
            using (MemoryStream stream = new MemoryStream())
            {
                _serializer.Serialize(stream, this);
                stream.Position = 0;
                clone = (Algorithm)_serializer.Deserialize(stream);
            }
            clone.IsSelected = IsSelected;
            clone.OcvOptionFlag = OcvOptionFlag;
            clone.OcvAlgorithms = new Dictionary<string, OcvAlgorithm>(OcvAlgorithms);
            clone.AlternateAlgorithms = new Dictionary<string, AltAlgorithm>(AlternateAlgorithms);
            return clone;
        }

        /// <summary>
        /// Makes the part number the only user of this algorithm.
        /// </summary>
        public void RenamePartNumber(string partNum)
        {
            UserPartNum.Clear();
            UserPartNum.Add(partNum);
        }

        public void RenameDeviceName(string deviceName)
        {
            DeviceName = deviceName;
        }

        /// <summary>
        /// Writes this algorithm into the golden library folder dir: the folder jp_DeviceName with
        /// the file jp_DeviceName.alg (the DatabaseFile form) holding it, its OCV checks and the
        /// given alternates found in AlternateAlgorithms, and a copy of every image they use.
        /// </summary>
        public void SerializeIntoLibraryFolder(string dir, List<AlternateAlgo> alternates)
        {
            List<Algorithm> algorithms = new List<Algorithm>();
            Dictionary<string, string> ocvImages = new Dictionary<string, string>();
            List<AlternateAlgo> records = new List<AlternateAlgo>();
            _CollectWithOcv(algorithms, ocvImages);
            foreach (AlternateAlgo alternate in alternates)
            {
                AltAlgorithm altAlgo;
                if (AlternateAlgorithms.TryGetValue(alternate.AlternateDeviceName, out altAlgo))
                {
                    altAlgo.Algo._CollectWithOcv(algorithms, ocvImages);
                    records.Add(new AlternateAlgo { DeviceName = DeviceName, AlternateDeviceName = alternate.AlternateDeviceName });
                }
            }

            string name = "jp_" + DeviceName;
            DatabaseFile.Write(Path.Combine(dir, name, name + ".alg"), algorithms, records, ocvImages, true, "");
        }

        #endregion

        #region Private Methods

        private void _CollectWithOcv(List<Algorithm> algorithms, Dictionary<string, string> ocvImages)
        {
            algorithms.Add(this);
            foreach (OcvAlgorithm ocv in OcvAlgorithms.Values)
            {
                if (!algorithms.Any(a => a.DeviceName == ocv.OcvModelName))
                {
                    algorithms.Add(ocv.Algo);
                }
                ocvImages[ocv.OcvModelName] = ocv.OcvImagePath;
            }
        }

        #endregion
    }
}
