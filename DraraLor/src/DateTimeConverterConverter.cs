/*
 * Converts between a count of seconds and a clock-style string for binding. Example: 3725 becomes
 * "01:02:05"; 90000 becomes "1.01:00:00", because a TimeSpan shows whole days before the hours.
 */
using System;
using System.Windows.Data;

namespace DraraLor
{
    [ValueConversion(typeof(int), typeof(String))]
    public class DateTimeConverterConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value,
           Type targetType,
           object parameter,
           System.Globalization.CultureInfo culture)
        {
            int nn = 0;

            // Any value whose text is not an integer shows as "00:00:00".
            if (int.TryParse(value.ToString(), out nn))
            {
                TimeSpan ts = new TimeSpan(0, 0, nn);
                return ts.ToString();
            }
            return "00:00:00";
        }

        public object ConvertBack(object value,
        Type targetType,
        object parameter,
        System.Globalization.CultureInfo culture)
        {
            DateTime tM;
            // The text is parsed as a date and time, so "01:02:05" becomes today at that time, and
            // TimeOfDay gives 3725 seconds; any day part is lost, and text that fails to parse
            // becomes 0.
            if (DateTime.TryParse(value.ToString(), out tM))
            {
                return (int)tM.TimeOfDay.TotalSeconds;
            }
            return 0;
        }
    }
}
