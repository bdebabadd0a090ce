/*
 * Labels a library tree node with only the last segment of its full path.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JPGui.CustomUC.ProgramManager
{
    public class HeaderToTextConverter : IValueConverter
    {
        public static HeaderToTextConverter Instance = new HeaderToTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fullPath = (value as TreeViewFileItem).FullPath;
            // Takes the text after the last backslash, so C:\Lib\Part.plx gives Part.plx; a path
            // with no backslash gives -1 + 1 = 0, and the whole string is returned.
            return fullPath.Substring(fullPath.LastIndexOf("\\") + 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
