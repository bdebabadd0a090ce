/*
 * ErrorModel pairs a status flag with text, and ToString returns the text so that a bound cell
 * displays it. Two WPF value converters map the flag to a cell background with opposite meanings.
 * GirdBackgroundConverter paints true red and false transparent.
 * PlxDifferenceGirdBackgroundConverter paints true transparent and false yellow.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace TelviVio 
{
    public class ErrorModel
    {
        public ErrorModel(bool status, string data)
        {
            Status = status;
            Data = data; 
        }

        public bool Status { get; set; }
        public string Data { get; set; }

        public override string ToString()
        {
 	        return Data;
        }

    }

    public class GirdBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           
               // The bound value must be an ErrorModel; any other type makes the cast throw.
               ErrorModel errorModel = ((ErrorModel)value);
               string data = errorModel.Data;
               bool status = errorModel.Status;
               if (status == true)
               {
                   return Brushes.Red;
               }
               else
               {
                   return Brushes.Transparent;
               }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only, so bindings using this converter must not write back.
            throw new NotImplementedException();
        }
    }

    public class PlxDifferenceGirdBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            ErrorModel errorModel = ((ErrorModel)value);
            string data = errorModel.Data;
            bool status = errorModel.Status;
            // A false status marks a difference and is highlighted in yellow; a true status leaves
            // the cell transparent.
            if (status == true)
            {
                return Brushes.Transparent ;
            }
            else
            {
                return Brushes.Yellow;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


}
