/*
 * Builds, entirely in code, a card-style cell for one public event: a rounded, shadowed frame
 * around a grid that holds a cached picture, a bold name line and four icon-plus-text info rows.
 * CreatePublicEventCell assembles the grid and frame, and calls CreateInfoRow once per info row so
 * that all four rows share the same icon colour and small font size. Every text and the picture
 * come from bindings by property path. They fill in once the cell's binding context supplies
 * EventPicSource, EventName, CityState, EventDate, EventType and EventTime.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using FFImageLoading.Forms;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestsPagePast : ContentPage
    {
        /// <summary>
        /// The RGBA components are in the 0–1 range, and the colour is shared by every info-row
        /// icon so all four glyphs match.
        /// </summary>
        private static readonly Color PublicEventIconColor = new Color(1d, 0.2549019753932953, 0.42352941632270813, 1d);

        /// <summary>
        /// Each call builds a new, independent set of controls; no cell instance is reused between
        /// calls.
        /// </summary>
        private static ViewCell CreatePublicEventCell()
        {
            // There are five fixed rows totalling 170 units (40+70+20+20+20) over two equal star
            // columns. The picture takes rows 0–1, the name takes row 2, and the info rows sit two
            // per row in rows 3 and 4.
            var layout = new Grid { StyleId = "PublicEventLayout" };
            layout.RowDefinitions.Add(new RowDefinition { Height = 40 });
            layout.RowDefinitions.Add(new RowDefinition { Height = 70 });
            layout.RowDefinitions.Add(new RowDefinition { Height = 20 });
            layout.RowDefinitions.Add(new RowDefinition { Height = 20 });
            layout.RowDefinitions.Add(new RowDefinition { Height = 20 });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The image is cached for 30 days and decoded at the view's size. AspectFill crops it
            // to fill its 110-unit-high area instead of letterboxing.
            var picture = new CachedImage
            {
                StyleId = "PublicEventPic",
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            picture.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            // The arguments are left, right, top and bottom with exclusive ends, so 0,2,0,2 covers
            // both columns and rows 0 and 1.
            layout.Children.Add(picture, 0, 2, 0, 2);

            var nameLabel = new Label
            {
                StyleId = "PublicLabelName",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "EventName");
            // Here 0,2,2,3 spans both columns in row 2 only; VerticalOptions End keeps the name
            // just above the info rows.
            layout.Children.Add(nameLabel, 0, 2, 2, 3);

            // This overload takes column then row. Location and type go in the left column, and
            // date and time in the right. Left rows start-align with a 5-unit left margin and
            // right rows end-align with a 5-unit right margin, so each pair hugs the card's outer
            // edges.
            layout.Children.Add(CreateInfoRow("FontAwesome5Solid", "\uF3C5", "PublicLabelLocation", "CityState", LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 3);
            layout.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF073", "PublicLabelDate", "EventDate", LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 3);
            layout.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF14E", "PublicLabelType", "EventType", LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 4);
            layout.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF017", "PublicLabelTime", "EventTime", LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 4);

            // HeightRequest 200 leaves room beyond the grid's 170 units of rows. Clipping to
            // bounds lets the rounded corners trim the picture.
            var frame = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 15,
                HasShadow = true,
                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(1),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 200,
                IsClippedToBounds = true,
                Content = layout
            };

            // The group is named CommonStates so the built-in state names apply. Only Selected
            // carries a setter, making the frame transparent in that state; Normal has no setter,
            // so the WhiteSmoke set above shows otherwise.
            VisualStateManager.GetVisualStateGroups(frame).Add(new VisualStateGroup
            {
                Name = "CommonStates",
                States =
                {
                    new VisualState { Name = "Normal" },
                    new VisualState
                    {
                        Name = "Selected",
                        Setters =
                        {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                        }
                    }
                }
            });

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// The caller chooses the glyph font, the glyph, the label's StyleId, the binding path, and
        /// which grid edge the row hugs, through horizontalOptions and margin.
        /// </summary>
        private static StackLayout CreateInfoRow(string fontFamily, string glyph, string labelName, string bindingPath, LayoutOptions horizontalOptions, Thickness margin)
        {
            // The glyph is drawn as an image at the Small named label size, the same size as the
            // label's font, so icon and text scale together.
            var icon = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = PublicEventIconColor,
                    Size = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                }
            };

            var label = new Label
            {
                StyleId = labelName,
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Because the binding is by path only, the text resolves against the binding context
            // the cell passes down.
            label.SetBinding(Label.TextProperty, bindingPath);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions,
                Margin = margin
            };
            // The icon is added first so it sits to the left of its label in the horizontal stack.
            row.Children.Add(icon);
            row.Children.Add(label);
            return row;
        }
    }
}
