using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace AppSoatVe.Common.Helpers
{
    /// <summary>
    /// Picks seat n (the converter parameter, counted from 1) out of a coach's seat list; null when
    /// the list is shorter.
    /// </summary>
    public class ListToObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as IList;
            int n;
            if (list == null || parameter == null || !int.TryParse(parameter.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                return null;
            return n >= 1 && n <= list.Count ? list[n - 1] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
