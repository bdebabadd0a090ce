/*
 * Turns a TreeViewFileItem into the label shown in a tree: the last segment of its
 * backslash-separated full path, and for files, that name without a leading "jp_".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class HeaderToTextConverter : IValueConverter
    {
        public static HeaderToTextConverter Instance = new HeaderToTextConverter(); 

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value as TreeViewFileItem).IsFolder)
            {
                string fullpath = (value as TreeViewFileItem).FullPath;
                // When the path has no backslash, LastIndexOf returns -1, so the whole path is
                // returned.
                return fullpath.Substring(fullpath.LastIndexOf("\\") + 1);
            }
            else
            {
                string fullpath = (value as TreeViewFileItem).FullPath;
                string filename = fullpath.Substring(fullpath.LastIndexOf("\\") + 1);
                // For example "C:\lib\jp_ABC" becomes "ABC"; the check is case-sensitive, so a
                // name starting with "JP_" is kept as is.
                if (filename.StartsWith("jp_"))
                {
                    filename = filename.Substring(3);
                }
                return filename;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported and always throws.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
