/*
 * Declares the controls InterestsPage builds in code, plus two small classes whose
 * LoadDataTemplate methods serve as DataTemplate factories for the public and private lists.
 */
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class InterestsPage
    {
        ContentPage BrowseItemsPage;
        /// <summary>
        /// The two list rows and RowNotFound start with zero height in InitializeComponent.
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

        class PublicInterestTemplate
        {
            public object LoadDataTemplate() => CreatePublicEventCell();
        }

        class PrivateInterestTemplate
        {
            public object LoadDataTemplate() => CreatePrivateEventTemplate().CreateContent();
        }
    }
}
