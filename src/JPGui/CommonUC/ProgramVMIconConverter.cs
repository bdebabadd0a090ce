/*
 * Binding converter that picks an icon image for a `ProgramViewModel`: a folder icon when
 * `IsFolder` is set, otherwise the `.plx` icon. It works one way only: `ConvertBack` throws. The
 * shared `Instance` lets bindings reuse a single converter.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace JPGui.CommonUC
{
	public class ProgramVMIconConverter : IValueConverter
	{
		public static ProgramVMIconConverter Instance =
			new ProgramVMIconConverter();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((value as ProgramViewModel).IsFolder)
			{
				// Relative URIs are resolved by WPF against the binding's base URI.
				Uri folderIcon = new Uri("../Resources/Flaticon/32x32/folder.png", UriKind.RelativeOrAbsolute);
				BitmapImage folderImage = new BitmapImage(folderIcon);
				return folderImage;
			}

			Uri plxIcon = new Uri("../Resources/Flaticon/32x32/plx.png", UriKind.RelativeOrAbsolute);
			BitmapImage plxImage = new BitmapImage(plxIcon);
			return plxImage;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("Cannot convert back");
		}
	}
}
