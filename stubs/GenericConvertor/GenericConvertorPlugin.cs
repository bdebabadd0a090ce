// Stand-in for a CAD converter plug-in. The real converters (Generic, BOM, NDF, ...) are not in
// the repository; this one lets the CAD Converter run: its screen reads a delimited placement
// file into a program of one board.
using PluginContracts;

namespace GenericConvertor
{
    public class GenericConvertorPlugin : IPlugin
    {
        #region Private Members

        // Typed by the interface: the screen class needs WPF, which the tests' runtime lacks.
        private IConvertorGui _convertorGui;

        #endregion

        #region Public Properties

        public string PluginName
        {
            get { return "Generic_Convertor"; }
        }

        /// <summary>
        /// Made on first use and kept, so the program always hosts the same screen.
        /// </summary>
        public IConvertorGui ConvertorGui
        {
            get
            {
                if (_convertorGui == null)
                {
                    _convertorGui = new GenericConvertorGui();
                }
                return _convertorGui;
            }
        }

        #endregion
    }
}
