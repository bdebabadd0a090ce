/*
 * WPF value converter that shows a sync icon for a ProgramLinkViewModel whose link setting has
 * AutoSync on. It shows an unsync icon when AutoSync is off or no setting exists yet. Converting
 * back is not supported.
 */
using System;
using System.Windows.Data;
using JPGui.CommonUC;
using System.Windows.Media.Imaging;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Convert program link item to its sync state icon.
    /// </summary>
    public class ProgramLinkVMSyncIconConverter : System.Windows.Data.IValueConverter
    {
        public static ProgramLinkVMSyncIconConverter Instance = new ProgramLinkVMSyncIconConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null input yields no image.
            if (value == null)
            {
                return null;
            }
            // A program with no stored link setting counts as not synced; ProgramLinker creates
            // that setting, with AutoSync false, on the first click.
            if ((value as ProgramLinkViewModel).LinkSetting == null)
            {
                var unsynImageUri = new Uri("../../Resources/Flaticon/32x32/unsync.png", UriKind.RelativeOrAbsolute);
                var unsynImage = new BitmapImage(unsynImageUri);

                return unsynImage;

            }
            // AutoSync is read only when the converter runs, so a later change to the flag shows
            // only after the binding is evaluated again.
            if ((value as ProgramLinkViewModel).LinkSetting.AutoSync)
            {
                var imageUri = new Uri("../../Resources/Flaticon/32x32/sync.png", UriKind.RelativeOrAbsolute);
                var image = new BitmapImage(imageUri);

                return image;
            }
            else
            {
                var unsynImageUri = new Uri("../../Resources/Flaticon/32x32/unsync.png", UriKind.RelativeOrAbsolute);
                var unsynImage = new BitmapImage(unsynImageUri);

                return unsynImage;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
        
    }
}
