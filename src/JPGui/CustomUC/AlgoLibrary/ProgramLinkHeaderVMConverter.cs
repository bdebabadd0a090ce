/*
 * WPF value converter that turns a ProgramLinkViewModel into its program's name for use as header
 * text; converting back is not supported.
 */
using System;
using System.Windows.Data;
using JPGui.CommonUC;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Convert program link item to its header text.
    /// </summary>
    public class ProgramLinkHeaderVMConverter : System.Windows.Data.IValueConverter
    {
        public static ProgramLinkHeaderVMConverter Instance = new ProgramLinkHeaderVMConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null item yields null, so the binding shows nothing instead of throwing.
            if (value == null)
            {
                return null;
            }

            string header = (value as ProgramLinkViewModel).Program.PlxProgramName;
  
            return header;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
        
    }

}
