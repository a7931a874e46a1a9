/*
 * Declares InterestsPagePaused's control fields and a nested template that builds one event card
 * for its list.
 */
using System;
using FFImageLoading.Forms;
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class InterestsPagePaused
    {
        ContentPage BrowseItemsPage;
        RowDefinition RowActivityIndic, RowCollectionPublic, RowNotFound;
        Label EntCitySearch, NoEventFound1, NoEventFound2;
        BorderlessPicker TimePicker, TypePicker;
        ListView CollectionPublicEvents;
        ActivityIndicator ActivIndic;
        BorderlessDatePicker DatePicker;
        Frame ButtonClearFilters;
        TapGestureRecognizer LblCreateEvent;

        class PublicInterestTemplate
        {
            /// <summary>
            /// Builds one card as a grid of four rows and two equal columns. The rows are 110 units
            /// for the picture and 20 for each text row, 170 in all. The picture and the event name
            /// span both columns, and the other four bound values sit two per row. The grid sits in
            /// a rounded, shadowed Frame inside a ViewCell.
            /// </summary>
            public object LoadDataTemplate()
            {
                var layout = new Grid();
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(110) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The picture is cached for 30 days and decoded at its displayed size rather than
                // full size. With no row set, it lands in row 0.
                var picture = new CachedImage { Aspect = Aspect.AspectFill, CacheDuration = TimeSpan.FromDays(30), DownsampleToViewSize = true };
                picture.SetBinding(CachedImage.SourceProperty, "EventPicSource");
                Grid.SetColumnSpan(picture, 2);
                layout.Children.Add(picture);

                AddLabel(layout, "EventName", 1, 0, 2).FontAttributes = FontAttributes.Bold;
                AddLabel(layout, "CityState", 2, 0, 1);
                AddLabel(layout, "EventDate", 2, 1, 1);
                AddLabel(layout, "EventType", 3, 0, 1);
                AddLabel(layout, "EventTime", 3, 1, 1);

                return new ViewCell { View = new Frame { CornerRadius = 15, HasShadow = true, BorderColor = Color.LightGray, Padding = new Thickness(1), Content = layout } };
            }

            /// <summary>
            /// Creates a centered label bound to path, places it at the given row, column and span,
            /// and adds it to the grid. It returns the label so the caller can change it further,
            /// as the bold event name does.
            /// </summary>
            static Label AddLabel(Grid layout, string path, int row, int column, int span)
            {
                var label = new Label { TextColor = Color.DarkSlateGray, HorizontalTextAlignment = TextAlignment.Center };
                label.SetBinding(Label.TextProperty, path);
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                Grid.SetColumnSpan(label, span);
                layout.Children.Add(label);
                return label;
            }
        }
    }
}
