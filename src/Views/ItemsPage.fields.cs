/*
 * Declares the ItemsPage fields that hold its layout rows, filter controls, empty-result labels,
 * loading indicator and the public and private event lists. It also defines a template holder that
 * hands public-event cell creation back to the page.
 */
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        ItemsPage BrowseItemsPage;
        RowDefinition RowActivityIndic;
        RowDefinition RowCollectionPublic;
        RowDefinition RowCollectionPrivate;
        RowDefinition RowNotFound;
        Frame ButtonApplyFilters;
        Frame ButtonClearFilters;
        Label EntCitySearch;
        BorderlessPicker TimePicker;
        BorderlessDatePicker DatePicker;
        BorderlessPicker TypePicker;
        Switch PrivateEventsToggled;
        Editor SearchKeywords;
        FontImageSource SearchKeywordsButtonSource;
        Label NoEventFound1;
        Label NoEventFound2;
        TapGestureRecognizer LblCreateEvent;
        ActivityIndicator ActivIndic;
        ListView CollectionPublicEvents;
        ListView CollectionPrivateEvents;

        /// <summary>
        /// This holder builds no views itself and forwards each cell request to the owning page.
        /// </summary>
        class PublicEventsTemplate
        {
            internal ItemsPage root;

            internal object LoadDataTemplate()
            {
                // root must be assigned before this call, because a null root throws here. The
                // private template, by contrast, tolerates a null root.
                return root.LoadPublicEventTemplate();
            }
        }
    }
}
