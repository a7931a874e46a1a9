using System;
using System.Linq;
using System.Collections.Generic;

using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using FenleRen.Renderers;
using Microsoft.AspNetCore.SignalR.Client;

/*
 * This class manages the functioning of
 * the page to return the created or joined groups
 * from the fron-end point
*/
namespace FenleRen.Views
{
    public partial class OwnerGroups : ContentPage
    {
        void RemoveGroup(string value)
        {
            //Converts a string to a Guid, which is then used with a where statement.
            //now takes the property belonging to the Id's group and removes it.
            Guid removeGroupId = Guid.Parse(value);
            FenleRen.Models.CollectionOwnerGroups m = _ownervm.OwnerGroups.Where(u => u.GroupID == removeGroupId).FirstOrDefault();
            _ownervm.OwnerGroups.Remove(m);
        }

        void RefreshGroups(string value)
        {
            if (value == "True")
            {
                OnAppearing();
                _ownervm.SelectedOwnerGroup = null;
                CollectionOwnerGroups.ItemsSource = null;
                CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;
            }
        }

        void ResetSelection(string value)
        {
            _ownervm.SelectedOwnerGroup = null;
            CollectionOwnerGroups.ItemsSource = null;
            CollectionOwnerGroups.ItemsSource = _ownervm.OwnerGroups;
        }
        void ClearFilters(string value)
        {
            _ownervm.ClearLists();
        }

    }
}
