using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using JPBusinessLayerM.Application;

namespace JPBusinessLayerM.Library
{
    /// <summary>
    /// How a program is kept in step with the golden library. All programs' settings are kept in
    /// the library sync program file (Config.LibrarySyncProgramFilePath), the XmlSerializer form
    /// of a List of ProgramLinkSetting.
    /// </summary>
    public class ProgramLinkSetting
    {
        #region Private Members

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<ProgramLinkSetting>));

        #endregion

        #region Constructor

        public ProgramLinkSetting()
        {
            DatFullPath = "";
            PlxFullPath = "";
            LibraryPath = "";
            IgnoreSyncPartNumber = new HashSet<string>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Whether the library synchronizer relinks the program when the library changes.
        /// </summary>
        public bool AutoSync { get; set; }

        public string DatFullPath { get; set; }

        public string PlxFullPath { get; set; }

        /// <summary>
        /// The library folder the program is linked with.
        /// </summary>
        public string LibraryPath { get; set; }

        /// <summary>
        /// The program name: the .plx file name without its extension.
        /// </summary>
        public string PlxProgramName
        {
            get { return Path.GetFileNameWithoutExtension(PlxFullPath); }
        }

        /// <summary>
        /// Part numbers left out of synchronizing.
        /// </summary>
        public HashSet<string> IgnoreSyncPartNumber { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores this setting in the file, in place of the program's earlier one.
        /// </summary>
        public void SaveToFile()
        {
            string file = ConfigReader.Instance.Config.LibrarySyncProgramFilePath;
            List<ProgramLinkSetting> settings = ReadFile(file).Where(s => s.PlxProgramName != PlxProgramName).ToList();
            settings.Add(this);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            using (FileStream stream = File.Create(file))
            {
                _serializer.Serialize(stream, settings);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The settings in the file; none when it is missing.
        /// </summary>
        internal static List<ProgramLinkSetting> ReadFile(string file)
        {
            if (!File.Exists(file))
            {
                return new List<ProgramLinkSetting>();
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return (List<ProgramLinkSetting>)_serializer.Deserialize(stream);
            }
        }

        #endregion
    }
}
