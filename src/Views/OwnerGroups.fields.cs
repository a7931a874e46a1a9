/*
 * Declares the control fields that InitializeComponent assigns, and a helper whose
 * LoadDataTemplate builds each list row.
 */
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class OwnerGroups
    {
        Label NoGroupFound1;
        Label NoGroupFound2;
        Label NoGroupFound3;
        RowDefinition RowCollectionOwner;
        RowDefinition RowActivityIndic;
        RowDefinition RowNotFound;
        BorderlessPicker TimePicker;
        BorderlessPicker TypePicker;
        TapGestureRecognizer LblCreateEvent;
        TapGestureRecognizer LblGoToInterests;
        ActivityIndicator ActivIndic;
        BorderlessDatePicker DatePicker;
        Frame ButtonClearFilters;
        ListView CollectionOwnerGroups;

        /// <summary>
        /// Gives the list's DataTemplate access to the page's CreateOwnerEventCell; root must be
        /// set before any row is created.
        /// </summary>
        class OwnerGroupTemplate
        {
            internal OwnerGroups root;

            internal object LoadDataTemplate()
            {
                return root.CreateOwnerEventCell();
            }
        }
    }
}
