/*
 * Page event handlers: appearing reruns OnAppearing, disappearing drops the selected owner event
 * and rebinds the event list, and hiding the logic view clears the view model's lists.
 */
using Xamarin.Forms;
using FenleRen.ViewModels;
using FenleRen.Renderers;
using System;

namespace FenleRen.Views
{
    public partial class OwnerPage : ContentPage
    {
        void Appearing_Event(object sender, EventArgs e)
        {
            OnAppearing();
        }

        void Disappearing_Event(object sender, EventArgs e)
        {
            _ownervm.SelectedOwnerEvent = null;
            // Nulling ItemsSource first makes the reassignment a real change, so the list rebinds.
            CollectionOwnerEvents.ItemsSource = null;
            CollectionOwnerEvents.ItemsSource = _ownervm.OwnerEvents;
        }

        void Hide_LogicView(object sender, EventArgs e)
        {
            _ownervm.ClearLists();
        }
    }
}
