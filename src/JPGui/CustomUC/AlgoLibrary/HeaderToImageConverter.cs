/*
 * Chooses the icon for a TreeViewFileItem shown in a tree: a folder image for folder items and
 * another image for file items. Only one-way conversion is supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class HeaderToImageConverter : IValueConverter
    {
        /// <summary>
        /// A shared instance, so callers need not create their own; the converter holds no state.
        /// </summary>
        public static HeaderToImageConverter Instance = new HeaderToImageConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value as TreeViewFileItem).IsFolder)
            {
                // A new BitmapImage is created on every conversion, so each displayed item gets
                // its own image object.
                var uri = new Uri("../../Resources/Flaticon/32x32/folder.png", UriKind.RelativeOrAbsolute);
                System.Windows.Media.Imaging.BitmapImage source = new System.Windows.Media.Imaging.BitmapImage(uri);
                return source;
            }
            else
            {
                var uri = new Uri("../../Resources/Flaticon/32x32/ic.png", UriKind.RelativeOrAbsolute);
                System.Windows.Media.Imaging.BitmapImage source = new System.Windows.Media.Imaging.BitmapImage(uri);
                return source;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Any attempt to convert back throws, so bindings must be one-way.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
