/*
 * WPF value converter that picks a folder icon or a program icon for a SelectedProgramViewModel
 * from its IsFolder flag; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Convert program header item to proper icon.
    /// </summary>
    public class ProgramHeaderToImageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// One shared instance; the converter keeps no state, so a single object can serve every
        /// binding.
        /// </summary>
        public static ProgramHeaderToImageConverter Instance = new ProgramHeaderToImageConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a SelectedProgramViewModel; any other object becomes null through
            // the as-cast, and reading IsFolder then throws.
            if ((value as SelectedProgramViewModel).IsFolder)
            {
                var imageUri = new Uri("../../Resources/Flaticon/32x32/folder.png", UriKind.RelativeOrAbsolute);
                var image = new BitmapImage(imageUri);

                return image;
            }

            var plxImageUri = new Uri("../../Resources/Flaticon/32x32/plx.png", UriKind.RelativeOrAbsolute);
            var plxImage = new BitmapImage(plxImageUri);

            return plxImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
        
    }
}
