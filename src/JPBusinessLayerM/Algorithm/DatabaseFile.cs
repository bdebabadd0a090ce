using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// The form of an algorithm database (.dat) and of a golden library algorithm file
    /// (jp_name.alg): the XmlSerializer form of this class. An AlgoDatabase root with the Header
    /// attribute, every algorithm (OCV and alternate ones under their own device names, a parent
    /// naming its OCV checks in OcvNames), the alternate list and the OCV model images. Image
    /// paths beside the file (or in its image folder) are stored relative to it, so the folder
    /// can be moved.
    /// </summary>
    [XmlRoot("AlgoDatabase")]
    public class DatabaseFile
    {
        #region Private Members

        internal const string ValidHeader = "EvtaRix Algorithm Database";

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(DatabaseFile));

        #endregion

        #region Public Properties

        [XmlAttribute]
        public string Header { get; set; }

        [XmlElement("Algorithm")]
        public List<Algorithm> Algorithms { get; set; } = new List<Algorithm>();

        [XmlElement("Alternate")]
        public List<AlternateAlgo> Alternates { get; set; } = new List<AlternateAlgo>();

        [XmlElement("OcvImage")]
        public List<OcvImage> OcvImages { get; set; } = new List<OcvImage>();

        #endregion

        #region Internal Methods

        /// <summary>
        /// Reads a file; its image paths come back full.
        /// </summary>
        internal static DatabaseFile Read(string file)
        {
            DatabaseFile data;
            using (FileStream stream = File.OpenRead(file))
            {
                data = (DatabaseFile)_serializer.Deserialize(stream);
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            foreach (OcvImage image in data.OcvImages)
            {
                image.Path = _Full(dir, image.Path);
            }
            foreach (Algorithm algo in data.Algorithms)
            {
                algo.AlgorithmImage.AlgorithmImagePathList = algo.AlgorithmImage.AlgorithmImagePathList.Select(p => _Full(dir, p)).ToList();
            }
            return data;
        }

        /// <summary>
        /// Writes a file. OCV model images are copied into ocvImageFolder (relative to the file's
        /// folder, "" for beside it), component images beside it when copyComponentImages is set.
        /// </summary>
        internal static void Write(string file, IEnumerable<Algorithm> algorithms, IEnumerable<AlternateAlgo> alternates,
                                   Dictionary<string, string> ocvImages, bool copyComponentImages, string ocvImageFolder)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            DatabaseFile data = new DatabaseFile { Header = ValidHeader, Alternates = alternates.ToList() };
            foreach (Algorithm algo in algorithms)
            {
                Algorithm copy = algo.Clone();
                copy.OcvNames = algo.OcvAlgorithms.Keys.ToList();
                copy.AlgorithmImage.AlgorithmImagePathList = copy.AlgorithmImage.AlgorithmImagePathList
                    .Select(p => _Local(dir, "", p, copyComponentImages)).ToList();
                data.Algorithms.Add(copy);
            }
            foreach (KeyValuePair<string, string> image in ocvImages)
            {
                data.OcvImages.Add(new OcvImage { ModelName = image.Key, Path = _Local(dir, ocvImageFolder, image.Value, true) });
            }
            using (FileStream stream = File.Create(file))
            {
                _serializer.Serialize(stream, data);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The path to store for a file: folder and name when it is (or, with copy, is copied)
        /// into that folder of dir.
        /// </summary>
        private static string _Local(string dir, string folder, string path, bool copy)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return path;
            }
            string name = Path.Combine(folder, Path.GetFileName(path));
            string local = Path.Combine(dir, name);
            bool isLocal = Path.GetFullPath(path) == local;
            if (copy && !isLocal)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.Copy(path, local, true);
            }
            return (copy || isLocal) ? name : path;
        }

        private static string _Full(string dir, string path)
        {
            return string.IsNullOrEmpty(path) ? path : Path.Combine(dir, path);
        }

        #endregion
    }

    /// <summary>
    /// The image of an OCV model in a DatabaseFile.
    /// </summary>
    public class OcvImage
    {
        [XmlAttribute]
        public string ModelName { get; set; }

        [XmlAttribute]
        public string Path { get; set; }
    }
}
