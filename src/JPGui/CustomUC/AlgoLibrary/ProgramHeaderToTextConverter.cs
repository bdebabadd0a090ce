/*
 * WPF value converter that gives the header text for a SelectedProgramViewModel: the full path for
 * a folder and the program name for a file; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Convert program header item to its display text.
    /// </summary>
    public class ProgramHeaderToTextConverter : System.Windows.Data.IValueConverter
    {
        public static ProgramHeaderToTextConverter Instance = new ProgramHeaderToTextConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // As in the image converter, a value that is not a SelectedProgramViewModel throws
            // here.
            if ((value as SelectedProgramViewModel).IsFolder)
            {
                // A folder shows its whole PlxFullPath, while a file shows PlxProgramName, which
                // is the name without directory or extension.
                string folderPath = (value as SelectedProgramViewModel).PlxFullPath;
                
                return folderPath;
            }

            string programName = (value as SelectedProgramViewModel).PlxProgramName;
            return programName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
        
    }
}
