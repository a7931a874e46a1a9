/*
 * Chat bubble layout converters: each takes a message's sender id and picks one of two values,
 * with ChatSender.IsOwn as the only test. The choices are mirrored. Own messages align to the end,
 * use one gradient pair and place the bubble in column 0. Other messages align to the start and
 * place the bubble in column 1, with the picture column, alignment and margin on the opposite
 * side. Every ConvertBack throws, so these converters suit one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Models
{
    public static class ChatSender
    {
        /// <summary>
        /// Compares against the stored user_id text in Guid.ToString's lowercase hyphenated form,
        /// so a stored id in another format or case does not match. A non-Guid value, Guid.Empty or
        /// no stored id all give false.
        /// </summary>
        public static bool IsOwn(object senderId)
        {
            return senderId is Guid id && id != Guid.Empty && id.ToString() == Preferences.Get("user_id", string.Empty);
        }
    }

    public class ChatAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChatSender.IsOwn(value) ? LayoutOptions.End : LayoutOptions.Start;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatColorConverterStart : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Start colour of the bubble gradient; ChatColorConverterStop supplies the matching
            // end colour for the same sender.
            return ChatSender.IsOwn(value) ? Color.FromHex("#FF416C") : Color.FromHex("#4A00E0");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatColorConverterStop : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChatSender.IsOwn(value) ? Color.FromHex("#FF4B2B") : Color.FromHex("#8E2DE2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // CornerRadius takes topLeft, topRight, bottomLeft, bottomRight: own bubbles get a
            // square bottom-right corner, others a square bottom-left one.
            return ChatSender.IsOwn(value) ? new CornerRadius(20, 20, 20, 0) : new CornerRadius(20, 20, 0, 20);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatGridConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The own bubble goes to column 0 and its picture, through ChatPicGridConverter, to
            // column 1; for other senders the two swap.
            return ChatSender.IsOwn(value) ? 0 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatPicGridConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChatSender.IsOwn(value) ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatGridSize0Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Column 0 sizes to its content for own messages and takes the remaining space (1*)
            // otherwise; ChatGridSize1Converter gives column 1 the opposite, so exactly one column
            // stretches.
            return ChatSender.IsOwn(value) ? GridLength.Auto : new GridLength(1, GridUnitType.Star);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatGridSize1Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChatSender.IsOwn(value) ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatPicAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChatSender.IsOwn(value) ? LayoutOptions.Start : LayoutOptions.End;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ChatPicMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Thickness takes left, top, right, bottom: own messages get 15 on the right, others
            // 15 on the left.
            return ChatSender.IsOwn(value) ? new Thickness(0, 0, 15, 0) : new Thickness(15, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
