/*
 * Declares the page's control fields, which the rest of the class sets directly. It also declares
 * two nested template classes whose LoadDataTemplate both return what CreatePublicEventCell
 * builds.
 */
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class InterestsPagePast
    {
        ContentPage BrowseItemsPage;
        /// <summary>
        /// The class switches these row heights between zero, star and auto to show or hide each
        /// section.
        /// </summary>
        RowDefinition RowActivityIndic, RowCollectionPublic, RowCollectionPrivate, RowNotFound;
        Label EntCitySearch, NoEventFound1, NoEventFound2;
        BorderlessPicker TimePicker, TypePicker;
        ListView CollectionPublicEvents, CollectionPrivateEvents;
        ActivityIndicator ActivIndic;
        BorderlessDatePicker DatePicker;
        Frame ButtonClearFilters;
        Switch PrivateEventsToggled;
        TapGestureRecognizer LblCreateEvent;

        class PublicInterestsTemplate
        {
            public object LoadDataTemplate() => CreatePublicEventCell();
        }

        class PrivateInterestsTemplate
        {
            public object LoadDataTemplate() => CreatePublicEventCell();
        }
    }
}
