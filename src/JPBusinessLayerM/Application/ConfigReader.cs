/*
 * Settings come from two XML files in one folder: the constructor deserializes each into its own
 * object, and the static Instance builds one shared reader on first access and returns that same
 * reader after.
 */
using System.Configuration;
using System.IO;
using System.Xml.Serialization;

namespace JPBusinessLayerM.Application
{
    /// <summary>
    /// Reads the program settings (config.xml) and the library settings (libraryConfig.xml) from the
    /// config folder. The folder is C:\drarotix\evtarix\config unless the app setting
    /// "ConfigFolder" names another one. A missing file gives empty settings.
    /// </summary>
    public class ConfigReader
    {
        #region Private Members

        private const string DefaultConfigFolder = @"C:\drarotix\evtarix\config";
        private const string ConfigFileName = "config.xml";
        private const string LibraryConfigFileName = "libraryConfig.xml";

        private static ConfigReader _instance;

        #endregion

        #region Constructor

        public ConfigReader(string configFolder)
        {
            // Each file is read on its own, so a missing config.xml still lets libraryConfig.xml
            // load.
            Config = _Read<Config>(Path.Combine(configFolder, ConfigFileName));
            LibraryConfig = _Read<LibraryConfig>(Path.Combine(configFolder, LibraryConfigFileName));
        }

        #endregion

        #region Public Properties

        public static ConfigReader Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The folder is chosen only once; later changes to the setting have no effect.
                    string folder = ConfigurationManager.AppSettings["ConfigFolder"];
                    _instance = new ConfigReader(string.IsNullOrEmpty(folder) ? DefaultConfigFolder : folder);
                }
                return _instance;
            }
        }

        public Config Config { get; private set; }

        public LibraryConfig LibraryConfig { get; private set; }

        #endregion

        #region Private Methods

        private static T _Read<T>(string file) where T : new()
        {
            if (!File.Exists(file))
            {
                // The default object keeps its property initializers, such as empty strings and
                // empty lists.
                return new T();
            }

            using (FileStream stream = File.OpenRead(file))
            {
                // A malformed file makes Deserialize throw InvalidOperationException out of the
                // constructor.
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        #endregion
    }
}
