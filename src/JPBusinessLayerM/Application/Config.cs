namespace JPBusinessLayerM.Application
{
    /// <summary>
    /// The program settings, config.xml.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// The engine's interface file whose whole text names the language.
        /// </summary>
        public string V510InterfaceConfigFile { get; set; } = "";
        public string LibrarySyncProgramFilePath { get; set; } = "";
        public string CadConvertorTemplatePath { get; set; } = "";
        public string CadStorePath { get; set; } = "";
        public string LogFilePath { get; set; } = "";
        public int GantryTopRightXPos { get; set; }
        public int GantryTopRightYPos { get; set; }
        public V510Database ActiveV510Path { get; set; } = new V510Database();
    }

    /// <summary>
    /// The folders of one V510 machine's programs.
    /// </summary>
    public class V510Database
    {
        public string RootFolder { get; set; } = "";
        public string CadFolder { get; set; } = "";
        public string AlgorithmImage { get; set; } = "";

        public override string ToString()
        {
            return CadFolder;
        }
    }
}
