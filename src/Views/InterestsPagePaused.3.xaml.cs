/*
 * Partial Xamarin.Forms page class whose handlers update the city label, clear the view model's
 * lists or re-run the appearing logic. Each handler takes a value argument; only the city handler
 * reads it. __InitComponentRuntime loads the page's XAML and assigns each named element to a
 * field, so the handlers' references to EntCitySearch and CollectionPublicEvents depend on it
 * having run first.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("FenleRen.Views.InterestsPagePaused.xaml", "Views/InterestsPagePaused.xaml", typeof(global::FenleRen.Views.InterestsPagePaused))]

namespace FenleRen.Views
{
    public partial class InterestsPagePaused : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Shows the selected city's Myvalue text in the EntCitySearch label; a null value would
        /// throw when Myvalue is read.
        /// </summary>
        private void OnCitySelected(global::FenleRen.Models.SelectedCity value){
            		var v = value.Myvalue;
            		EntCitySearch.Text = v;
            	}
        /// <summary>
        /// The string argument is ignored; the label always goes back to the fixed "City, State"
        /// text.
        /// </summary>
        private void OnCityReset(string value){
            		EntCitySearch.Text = "City, State";
            	}
        /// <summary>
        /// Ignores its argument and does the same as OnSearchCleared: both only call ClearLists on
        /// the view model.
        /// </summary>
        private void OnClearListsRequested(string value){
            		_interestsviewModel.ClearLists();
            	}
        private void OnSearchCleared(string value){
            		_interestsviewModel.ClearLists();
            	}
        /// <summary>
        /// Runs the view model's OnAppearing first, then detaches the ListView's items before the
        /// base page's OnAppearing runs.
        /// </summary>
        private void OnRefreshRequested(string value){
            		_interestsviewModel.OnAppearing();
            		CollectionPublicEvents.ItemsSource = null;
            		base.OnAppearing();
            	}
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime()
        {
        // Must come before the lookups below, since named elements exist in the page's name scope
        // only after the XAML is loaded.
        global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::FenleRen.Views.InterestsPagePaused));
        // Each lookup matches an x:Name string, so renaming an element in XAML without updating
        // its string here leaves that field null.
        BrowseItemsPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "BrowseItemsPage");
        RowActivityIndic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "RowActivityIndic");
        RowCollectionPublic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "RowCollectionPublic");
        ButtonClearFilters = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "ButtonClearFilters");
        RowNotFound = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "RowNotFound");
        EntCitySearch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "EntCitySearch");
        TimePicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FenleRen.Renderers.BorderlessPicker>(this, "TimePicker");
        DatePicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FenleRen.Renderers.BorderlessDatePicker>(this, "DatePicker");
        TypePicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FenleRen.Renderers.BorderlessPicker>(this, "TypePicker");
        NoEventFound1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "NoEventFound1");
        NoEventFound2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "NoEventFound2");
        LblCreateEvent = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.TapGestureRecognizer>(this, "LblCreateEvent");
        ActivIndic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>(this, "ActivIndic");
        CollectionPublicEvents = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "CollectionPublicEvents");
        }
    }
}
