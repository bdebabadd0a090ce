/*
 * Picks the icon for a library tree node: a folder image for folder entries and the .plx file
 * image for everything else.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace JPGui.CustomUC.ProgramManager
{
    public class HeaderToImageConverter : IValueConverter
    {
        public static HeaderToImageConverter Instance = new HeaderToImageConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a TreeViewFileItem; a new BitmapImage is created from a
            // relative path on every conversion.
            if ((value as TreeViewFileItem).IsFolder)
            {
                var uri = new Uri("../../Resources/Flaticon/32x32/folder.png", UriKind.RelativeOrAbsolute);
                var source = new BitmapImage(uri);
                return source;
            }
            else
            {
                var uri = new Uri("../../Resources/Flaticon/32x32/plx.png", UriKind.RelativeOrAbsolute);
                var source = new BitmapImage(uri);
                return source;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
