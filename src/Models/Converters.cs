/*
 * Binding converters that turn a bound value into a bool, or map between an index and an item of a
 * list passed as the converter parameter. The four bool converters throw on ConvertBack. The two
 * index converters work both ways, each direction undoing the other for values found in the list.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, false, 0 and an empty string give false; any other value gives true, including
            // a negative int or Guid.Empty, so -1 gives true and "" gives false.
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case int i: return i != 0;
                case string s: return !string.IsNullOrEmpty(s);
                default: return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class NullToVisibilityConverterFriendGroup : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for a non-empty Guid; null or a value of another type gives false.
            return value is Guid id && id != Guid.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class NullToVisibilityConverterGroupSize : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a positive int gives true: 0, negative values and non-int values give false.
            return value is int size && size > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class NullToVisibilityFlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same test as the group-size converter: only an int above 0 gives true.
            return value is int flagged && flagged > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IndexValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An out-of-range index or a non-int value passes through unchanged, so index 3 with a
            // three-item list returns 3 itself, not an item.
            if (value is int index && parameter is IList list && index >= 0 && index < list.Count)
                return list[index];
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // IndexOf returns -1 when the item is absent; without a list parameter the value
            // passes back unchanged.
            return parameter is IList list ? list.IndexOf(value) : value;
        }
    }

    public class IndexValueConverterFriendGroup : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Maps a Guid to its position in the list, or -1 if it is absent or either input has
            // the wrong type; ConvertBack turns any unusable index, such as -1, into Guid.Empty.
            if (value is Guid id && parameter is IList list)
                return list.IndexOf(id);
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int index && parameter is IList list && index >= 0 && index < list.Count)
                return list[index];
            return Guid.Empty;
        }
    }
}
