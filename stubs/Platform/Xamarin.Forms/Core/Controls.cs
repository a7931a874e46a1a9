// Stand-in for Xamarin.Forms controls (Label, Button, InputView, Entry, Editor, SearchBar, Image, ImageButton, BoxView,
// ActivityIndicator, ProgressBar, Switch, CheckBox, RadioButton, Picker, DatePicker, TimePicker, WebView) and their event args.
// Nothing is drawn; state changes raise the events a user's action would, and Send*/On* methods let the phone host act as the user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BP.Create<Label, string>(nameof(Text));
        public static readonly BindableProperty FormattedTextProperty = BP.Create<Label, FormattedString>(nameof(FormattedText),
            changed: (label, old, value) => { if (old != null) label.RemoveLogicalChild(old); if (value != null) label.AddLogicalChild(value); });
        public static readonly BindableProperty TextColorProperty = BP.Create<Label, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<Label, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Label, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Label, string>(nameof(FontFamily));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Label, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Create<Label, TextAlignment>(nameof(VerticalTextAlignment));
        public static readonly BindableProperty LineBreakModeProperty = BP.Create<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty TextDecorationsProperty = BP.Create<Label, TextDecorations>(nameof(TextDecorations));
        public static readonly BindableProperty PaddingProperty = BP.Create<Label, Thickness>(nameof(Padding));
        public static readonly BindableProperty CharacterSpacingProperty = BP.Create<Label, double>(nameof(CharacterSpacing));
        public static readonly BindableProperty MaxLinesProperty = BP.Create<Label, int>(nameof(MaxLines), -1);
        public static readonly BindableProperty LineHeightProperty = BP.Create<Label, double>(nameof(LineHeight), -1d);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }

        public string DisplayText => FormattedText != null ? FormattedText.ToString() : Text;
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BP.Create<Button, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = BP.Create<Button, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<Button, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Button, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Button, string>(nameof(FontFamily));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<Button, int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty BorderColorProperty = BP.Create<Button, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BP.Create<Button, double>(nameof(BorderWidth), -1d);
        public static readonly BindableProperty ImageSourceProperty = BP.Create<Button, ImageSource>(nameof(ImageSource));
        public static readonly BindableProperty PaddingProperty = BP.Create<Button, Thickness>(nameof(Padding));
        public static readonly BindableProperty CommandProperty = BP.Create<Button, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<Button, object>(nameof(CommandParameter));
        public static readonly BindableProperty CharacterSpacingProperty = BP.Create<Button, double>(nameof(CharacterSpacing));
        public static readonly BindableProperty TextTransformProperty = BP.Create<Button, TextTransform>(nameof(TextTransform), TextTransform.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }

        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            // In this stub SendClicked also raises Pressed and Released before it runs the
            // command. In Xamarin.Forms, SendClicked runs only the command and Clicked, and
            // Pressed and Released come from the separate SendPressed and SendReleased calls.
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).OnTextChanged((string)o, (string)n));
        public static readonly BindableProperty TextColorProperty = BP.Create<InputView, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty PlaceholderProperty = BP.Create<InputView, string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = BP.Create<InputView, Color>(nameof(PlaceholderColor), Color.Default);
        public static readonly BindableProperty KeyboardProperty = BP.Create<InputView, Keyboard>(nameof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty IsSpellCheckEnabledProperty = BP.Create<InputView, bool>(nameof(IsSpellCheckEnabled), true);
        public static readonly BindableProperty MaxLengthProperty = BP.Create<InputView, int>(nameof(MaxLength), int.MaxValue);
        public static readonly BindableProperty IsReadOnlyProperty = BP.Create<InputView, bool>(nameof(IsReadOnly));
        public static readonly BindableProperty CharacterSpacingProperty = BP.Create<InputView, double>(nameof(CharacterSpacing));
        public static readonly BindableProperty TextTransformProperty = BP.Create<InputView, TextTransform>(nameof(TextTransform), TextTransform.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public double CharacterSpacing { get => (double)GetValue(CharacterSpacingProperty); set => SetValue(CharacterSpacingProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        protected virtual void OnTextChanged(string oldValue, string newValue) => TextChanged?.Invoke(this, new TextChangedEventArgs(oldValue, newValue));

        // The phone host types into the field as a user would (focus, text, respecting MaxLength and IsReadOnly).
        public void SendTyped(string text)
        {
            if (!IsEnabled || IsReadOnly) return;
            Focus();
            if (text != null && text.Length > MaxLength) text = text.Substring(0, MaxLength);
            Text = text;
        }
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty FontSizeProperty = BP.Create<Entry, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Entry, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Entry, string>(nameof(FontFamily));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Entry, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Create<Entry, TextAlignment>(nameof(VerticalTextAlignment), TextAlignment.Center);
        public static readonly BindableProperty IsPasswordProperty = BP.Create<Entry, bool>(nameof(IsPassword));
        public static readonly BindableProperty IsTextPredictionEnabledProperty = BP.Create<Entry, bool>(nameof(IsTextPredictionEnabled), true);
        public static readonly BindableProperty ReturnTypeProperty = BP.Create<Entry, ReturnType>(nameof(ReturnType));
        public static readonly BindableProperty ReturnCommandProperty = BP.Create<Entry, ICommand>(nameof(ReturnCommand));
        public static readonly BindableProperty ReturnCommandParameterProperty = BP.Create<Entry, object>(nameof(ReturnCommandParameter));
        public static readonly BindableProperty ClearButtonVisibilityProperty = BP.Create<Entry, ClearButtonVisibility>(nameof(ClearButtonVisibility));
        public static readonly BindableProperty CursorPositionProperty = BP.Create<Entry, int>(nameof(CursorPosition));

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }
        public int CursorPosition { get => (int)GetValue(CursorPositionProperty); set => SetValue(CursorPositionProperty, value); }

        public event EventHandler Completed;

        public void SendCompleted()
        {
            if (!IsEnabled) return;
            Completed?.Invoke(this, EventArgs.Empty);
            var cmd = ReturnCommand;
            if (cmd != null && cmd.CanExecute(ReturnCommandParameter)) cmd.Execute(ReturnCommandParameter);
            Unfocus();
        }
    }

    public class Editor : InputView
    {
        public static readonly BindableProperty FontSizeProperty = BP.Create<Editor, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Editor, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Editor, string>(nameof(FontFamily));
        public static readonly BindableProperty AutoSizeProperty = BP.Create<Editor, EditorAutoSizeOption>(nameof(AutoSize));
        public static readonly BindableProperty IsTextPredictionEnabledProperty = BP.Create<Editor, bool>(nameof(IsTextPredictionEnabled), true);

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }

        public event EventHandler Completed;

        public void SendCompleted()
        {
            if (!IsEnabled) return;
            Completed?.Invoke(this, EventArgs.Empty);
            Unfocus();
        }
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = BP.Create<SearchBar, ICommand>(nameof(SearchCommand));
        public static readonly BindableProperty SearchCommandParameterProperty = BP.Create<SearchBar, object>(nameof(SearchCommandParameter));
        public static readonly BindableProperty CancelButtonColorProperty = BP.Create<SearchBar, Color>(nameof(CancelButtonColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<SearchBar, double>(nameof(FontSize), 14d);

        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public object SearchCommandParameter { get => GetValue(SearchCommandParameterProperty); set => SetValue(SearchCommandParameterProperty, value); }
        public Color CancelButtonColor { get => (Color)GetValue(CancelButtonColorProperty); set => SetValue(CancelButtonColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public event EventHandler SearchButtonPressed;

        public void OnSearchButtonPressed()
        {
            var cmd = SearchCommand;
            if (cmd != null && !cmd.CanExecute(SearchCommandParameter)) return;
            cmd?.Execute(SearchCommandParameter);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<Image, ImageSource>(nameof(Source), null, BindingMode.OneWay, (b, o, n) => b.OnSourceChanged(o, n));
        public static readonly BindableProperty AspectProperty = BP.Create<Image, Aspect>(nameof(Aspect));
        public static readonly BindableProperty IsOpaqueProperty = BP.Create<Image, bool>(nameof(IsOpaque));
        public static readonly BindableProperty IsLoadingProperty = BP.Create<Image, bool>(nameof(IsLoading));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public bool IsOpaque { get => (bool)GetValue(IsOpaqueProperty); set => SetValue(IsOpaqueProperty, value); }
        /// <summary>
        /// Nothing in this stub ever sets IsLoading, so it stays false. In Xamarin.Forms, image
        /// loading raises it while a source is being fetched.
        /// </summary>
        public bool IsLoading => (bool)GetValue(IsLoadingProperty);

        void OnSourceChanged(ImageSource o, ImageSource n)
        {
            if (o != null) RemoveLogicalChild(o);
            if (n != null) AddLogicalChild(n);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<ImageButton, ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = BP.Create<ImageButton, Aspect>(nameof(Aspect));
        public static readonly BindableProperty CommandProperty = BP.Create<ImageButton, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<ImageButton, object>(nameof(CommandParameter));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<ImageButton, int>(nameof(CornerRadius));
        public static readonly BindableProperty BorderColorProperty = BP.Create<ImageButton, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BP.Create<ImageButton, double>(nameof(BorderWidth), -1d);
        public static readonly BindableProperty PaddingProperty = BP.Create<ImageButton, Thickness>(nameof(Padding));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            // As in Button, this stub's SendClicked raises Pressed and Released itself.
            // Xamarin.Forms leaves those to SendPressed and SendReleased.
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP.Create<BoxView, Color>(nameof(Color), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<BoxView, CornerRadius>(nameof(CornerRadius));
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Create<ActivityIndicator, bool>(nameof(IsRunning));
        public static readonly BindableProperty ColorProperty = BP.Create<ActivityIndicator, Color>(nameof(Color), Color.Default);
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBar), 0d,
            coerceValue: (b, v) => Math.Max(0, Math.Min(1, (double)v)));
        public static readonly BindableProperty ProgressColorProperty = BP.Create<ProgressBar, Color>(nameof(ProgressColor), Color.Default);
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }

        /// <summary>
        /// This stub ignores length and easing: it sets Progress to the clamped value at once and
        /// returns an already completed task. Xamarin.Forms animates Progress over length
        /// milliseconds with the given easing and completes the task only when the animation ends.
        /// </summary>
        public Task<bool> ProgressTo(double value, uint length, Easing easing)
        {
            Progress = value;
            return Task.FromResult(true);
        }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BP.Create<Switch, Color>(nameof(OnColor), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = BP.Create<Switch, Color>(nameof(ThumbColor), Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BP.Create<CheckBox, Color>(nameof(Color), Color.Default);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    [ContentProperty("Content")]
    public class RadioButton : View
    {
        public static readonly BindableProperty ContentProperty = BP.Create<RadioButton, object>(nameof(Content));
        public static readonly BindableProperty ValueProperty = BP.Create<RadioButton, object>(nameof(Value));
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadioButton)b).OnIsCheckedChanged((bool)n));
        public static readonly BindableProperty GroupNameProperty = BP.Create<RadioButton, string>(nameof(GroupName));
        public static readonly BindableProperty TextColorProperty = BP.Create<RadioButton, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<RadioButton, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Create<RadioButton, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Create<RadioButton, FontAttributes>(nameof(FontAttributes));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        void OnIsCheckedChanged(bool isChecked)
        {
            if (isChecked)
            {
                IEnumerable<Element> peers;
                if (string.IsNullOrEmpty(GroupName)) peers = Parent?.LogicalChildren ?? (IEnumerable<Element>)Array.Empty<Element>();
                else
                {
                    Element root = this;
                    while (root.Parent != null) root = root.Parent;
                    peers = root.Descendants();
                }
                foreach (var rb in peers.OfType<RadioButton>().ToList())
                    if (rb != this && rb.IsChecked && rb.GroupName == GroupName) rb.IsChecked = false;
            }
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(isChecked));
        }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BP.Create<Picker, string>(nameof(Title));
        public static readonly BindableProperty TitleColorProperty = BP.Create<Picker, Color>(nameof(TitleColor), Color.Default);
        public static readonly BindableProperty TextColorProperty = BP.Create<Picker, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<Picker, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Picker, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Picker, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Picker, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Create<Picker, TextAlignment>(nameof(VerticalTextAlignment), TextAlignment.Center);
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<Picker, IList>(nameof(ItemsSource), null, BindingMode.OneWay, (p, o, n) => p.OnItemsSourceChanged(o, n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged(),
            coerceValue: (b, v) => ((Picker)b).CoerceIndex((int)v));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));

        readonly ObservableCollection<string> items = new ObservableCollection<string>();
        BindingBase itemDisplayBinding;

        public Picker() { items.CollectionChanged += (s, e) => { if (ItemsSource == null) ClampIndex(); }; }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        /// <summary>
        /// Items stays writable here even while ItemsSource is set, and ResetItems overwrites any
        /// direct change the next time it runs. Xamarin.Forms locks Items while ItemsSource is set
        /// and throws on any change.
        /// </summary>
        public IList<string> Items => items;
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public BindingBase ItemDisplayBinding { get => itemDisplayBinding; set { itemDisplayBinding = value; ResetItems(); } }

        public event EventHandler SelectedIndexChanged;

        int Count => ItemsSource?.Count ?? items.Count;
        object ItemAt(int i) => ItemsSource != null ? ItemsSource[i] : items[i];
        int CoerceIndex(int v) => Math.Max(-1, Math.Min(v, Count - 1));

        bool syncing;

        void OnSelectedIndexChanged()
        {
            if (!syncing)
            {
                syncing = true;
                try { SelectedItem = SelectedIndex < 0 || SelectedIndex >= Count ? null : ItemAt(SelectedIndex); }
                finally { syncing = false; }
            }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnSelectedItemChanged(object item)
        {
            if (syncing) return;
            syncing = true;
            try
            {
                int idx = -1;
                if (item != null)
                {
                    if (ItemsSource != null) idx = ItemsSource.IndexOf(item);
                    else idx = items.IndexOf(item as string ?? item.ToString());
                }
                SelectedIndex = idx;
            }
            finally { syncing = false; }
        }

        void ClampIndex()
        {
            int idx = CoerceIndex(SelectedIndex);
            if (idx != SelectedIndex) SelectedIndex = idx;
            else
            {
                syncing = true;
                try { SelectedItem = idx < 0 ? null : ItemAt(idx); } finally { syncing = false; }
            }
        }

        void OnItemsSourceChanged(IList o, IList n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= OnSourceCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += OnSourceCollectionChanged;
            ResetItems();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ResetItems();

        void ResetItems()
        {
            if (ItemsSource == null) { ClampIndex(); return; }
            syncing = true;
            try
            {
                items.Clear();
                foreach (var o in ItemsSource) items.Add(DisplayOf(o));
            }
            finally { syncing = false; }
            ClampIndex();
        }

        string DisplayOf(object item)
        {
            if (item == null) return null;
            // This stub follows only the Path of a Binding, by reading public properties through
            // reflection one dotted segment at a time. Converters and StringFormat are never
            // applied, and other BindingBase kinds fall back to ToString. Xamarin.Forms evaluates
            // the whole binding.
            if (itemDisplayBinding is Binding b && !string.IsNullOrEmpty(b.Path) && b.Path != ".")
            {
                object cur = item;
                foreach (var part in b.Path.Split('.'))
                    cur = cur?.GetType().GetProperty(part)?.GetValue(cur);
                return cur?.ToString();
            }
            return item.ToString();
        }

        // The phone host picks an entry by its shown text (or its index when VALUE is a number).
        public bool SendPicked(string value)
        {
            if (!IsEnabled) return false;
            int idx = items.IndexOf(value);
            if (idx < 0) idx = items.ToList().FindIndex(s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase));
            if (idx < 0 && int.TryParse(value, out var n) && n >= 0 && n < Count) idx = n;
            if (idx < 0) return false;
            SelectedIndex = idx;
            return true;
        }
    }

    public class DatePicker : View
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), default(DateTime), BindingMode.TwoWay,
            coerceValue: (b, v) => ((DatePicker)b).Clamp(((DateTime)v).Date),
            propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)),
            defaultValueCreator: b => DateTime.Today);
        /// <summary>
        /// MinimumDate and MaximumDate have no validation or coercion in this stub, so changing
        /// them neither rejects a minimum later than the maximum nor moves an existing Date into
        /// the new range. Date is clamped only when Date itself is set. Xamarin.Forms validates
        /// both bounds and pulls Date inside them.
        /// </summary>
        public static readonly BindableProperty MinimumDateProperty = BP.Create<DatePicker, DateTime>(nameof(MinimumDate), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = BP.Create<DatePicker, DateTime>(nameof(MaximumDate), new DateTime(2100, 12, 31));
        public static readonly BindableProperty FormatProperty = BP.Create<DatePicker, string>(nameof(Format), "d");
        public static readonly BindableProperty TextColorProperty = BP.Create<DatePicker, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<DatePicker, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Create<DatePicker, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Create<DatePicker, FontAttributes>(nameof(FontAttributes));

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }

        public event EventHandler<DateChangedEventArgs> DateSelected;

        DateTime Clamp(DateTime d) => d < MinimumDate ? MinimumDate : d > MaximumDate ? MaximumDate : d;
    }

    public class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimePicker), TimeSpan.Zero, BindingMode.TwoWay,
            validateValue: (b, v) => ((TimeSpan)v).TotalHours < 24 && (TimeSpan)v >= TimeSpan.Zero);
        public static readonly BindableProperty FormatProperty = BP.Create<TimePicker, string>(nameof(Format), "t");
        public static readonly BindableProperty TextColorProperty = BP.Create<TimePicker, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Create<TimePicker, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = BP.Create<TimePicker, string>(nameof(FontFamily));
        public static readonly BindableProperty FontAttributesProperty = BP.Create<TimePicker, FontAttributes>(nameof(FontAttributes));

        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<WebView, WebViewSource>(nameof(Source), null, BindingMode.OneWay, (w, o, n) => w.OnSourceChanged(n));
        readonly List<string> history = new List<string>();
        int position = -1;

        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool CanGoBack => position > 0;
        public bool CanGoForward => position < history.Count - 1;
        public string CurrentUrl => position >= 0 ? history[position] : null;

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        void OnSourceChanged(WebViewSource source)
        {
            if (source == null) return;
            Navigate(source.ToString(), WebNavigationEvent.NewPage);
        }

        void Navigate(string url, WebNavigationEvent kind)
        {
            var args = new WebNavigatingEventArgs(kind, Source, url);
            Navigating?.Invoke(this, args);
            if (args.Cancel) return;
            if (kind == WebNavigationEvent.NewPage)
            {
                if (position < history.Count - 1) history.RemoveRange(position + 1, history.Count - position - 1);
                history.Add(url);
                position = history.Count - 1;
            }
            // Every navigation that is not cancelled reports WebNavigationResult.Success here,
            // because nothing is loaded that could fail or time out.
            Navigated?.Invoke(this, new WebNavigatedEventArgs(kind, Source, url, WebNavigationResult.Success));
        }

        public void GoBack() { if (CanGoBack) { position--; Navigate(history[position], WebNavigationEvent.Back); } }
        public void GoForward() { if (CanGoForward) { position++; Navigate(history[position], WebNavigationEvent.Forward); } }
        public void Reload() { if (position >= 0) Navigate(history[position], WebNavigationEvent.Refresh); }
        /// <summary>
        /// The script is never run: this stub always completes with null. Xamarin.Forms evaluates
        /// the script in the loaded page and returns its result as a string.
        /// </summary>
        public Task<string> EvaluateJavaScriptAsync(string script) => Task.FromResult<string>(null);
    }

    public enum WebNavigationEvent { Back = 1, Forward, NewPage, Refresh }
    public enum WebNavigationResult { Success = 1, Cancel, Timeout, Failure }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) { NavigationEvent = navigationEvent; Source = source; Url = url; }
        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url) { }
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url) { Result = result; }
        public WebNavigationResult Result { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }
}
