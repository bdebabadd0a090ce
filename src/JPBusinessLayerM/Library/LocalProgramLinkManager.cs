using System.Collections.Generic;
using JPBusinessLayerM.Application;

namespace JPBusinessLayerM.Library
{
    /// <summary>
    /// The program link settings the screens share, read once from the library sync program file.
    /// </summary>
    public class LocalProgramLinkManager
    {
        private static LocalProgramLinkManager _instance;

        private LocalProgramLinkManager()
        {
            ProgramLinkManager = new ProgramLinkManager();
        }

        public static LocalProgramLinkManager Instance
        {
            get { return _instance ?? (_instance = new LocalProgramLinkManager()); }
        }

        public ProgramLinkManager ProgramLinkManager { get; private set; }
    }

    /// <summary>
    /// The program link settings of the library sync program file, by program name.
    /// </summary>
    public class ProgramLinkManager
    {
        public ProgramLinkManager()
        {
            ProgramLinkSettings = new Dictionary<string, ProgramLinkSetting>();
            foreach (ProgramLinkSetting setting in ProgramLinkSetting.ReadFile(ConfigReader.Instance.Config.LibrarySyncProgramFilePath))
            {
                ProgramLinkSettings[setting.PlxProgramName] = setting;
            }
        }

        public Dictionary<string, ProgramLinkSetting> ProgramLinkSettings { get; private set; }

        /// <summary>
        /// The program's setting; null when it has none.
        /// </summary>
        public ProgramLinkSetting GetSetting(string plxProgramName)
        {
            ProgramLinkSetting setting;
            return ProgramLinkSettings.TryGetValue(plxProgramName, out setting) ? setting : null;
        }
    }
}
