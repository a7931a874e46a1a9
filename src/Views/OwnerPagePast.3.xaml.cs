/*
 * Runs the page that lists the user's past hosted events, read from PastOwnerEvents on its own
 * OwnerViewModel. The constructor builds the layout, makes the view model the BindingContext,
 * subscribes to reload and profile messages, and hooks infinite scrolling once. OnAppearing reuses
 * the cached past events when the view model's check passes for the same session user; otherwise
 * it loads them and shows either the list or an empty-state message. The time, date and type
 * handlers each replace ItemsSource with a subset of the full PastOwnerEvents, so filters do not
 * combine, and ClearFiltersClicked restores the full list.
 */
namespace FenleRen.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System;
    using System.Collections.Generic;
    using FenleRen.ViewModels;
    using FFImageLoading.Forms;
    using FenleRen.Renderers;
    
    
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\OwnerPagePast.xaml")]
    public partial class OwnerPagePast : Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Created in the constructor and set as BindingContext; every handler filters and rebinds
        /// from its PastOwnerEvents.
        /// </summary>
        public FenleRen.ViewModels.OwnerViewModel _ownervm;
        
        public bool nbeventschanged;
        
        /// <summary>
        /// InitializeComponent points this at the page itself.
        /// </summary>
        private Xamarin.Forms.ContentPage BrowseOwnerPage;
        
        /// <summary>
        /// The row holding the event list, given a star height so it takes the remaining space.
        /// </summary>
        private Xamarin.Forms.RowDefinition RowCollectionOwner;
        
        /// <summary>
        /// Starts at 40 while the spinner runs and collapses to 0 once loading ends.
        /// </summary>
        private Xamarin.Forms.RowDefinition RowActivityIndic;
        
        /// <summary>
        /// Starts at 0 and grows to 100 whenever the empty-state labels have text to show.
        /// </summary>
        private Xamarin.Forms.RowDefinition RowNotFound;
        
        /// <summary>
        /// A Frame used as a button through tap recognizers on itself and its label; hidden until a
        /// filter is applied.
        /// </summary>
        private Xamarin.Forms.Frame ButtonClearFilters;
        
        private FenleRen.Renderers.BorderlessPicker TimePicker;
        
        private FenleRen.Renderers.BorderlessDatePicker DatePicker;
        
        private FenleRen.Renderers.BorderlessPicker TypePicker;
        
        private Xamarin.Forms.ActivityIndicator ActivIndic;
        
        private Xamarin.Forms.Label NoEventFound1;
        
        private Xamarin.Forms.Label NoEventFound2;
        
        /// <summary>
        /// Tap recognizer on NoEventFound2 that runs CreateEvent.
        /// </summary>
        private Xamarin.Forms.TapGestureRecognizer LblCreateEvent;
        
        /// <summary>
        /// InitializeComponent binds ItemsSource one-way to OwnerEvents, but the direct assignments
        /// in this class replace that binding with PastOwnerEvents or filtered subsets.
        /// </summary>
        private Xamarin.Forms.ListView CollectionOwnerEvents;
        
        public OwnerPagePast() {
            // InitializeComponent has to run first because it creates every control the following
            // lines touch.
            this.InitializeComponent();
            this._ownervm = new FenleRen.ViewModels.OwnerViewModel();
            // Centering for tablet, desktop and TV is applied once, at construction.
            if (((Device.Idiom == TargetIdiom.Tablet) 
                        || ((Device.Idiom == TargetIdiom.Desktop) 
                        || (Device.Idiom == TargetIdiom.TV)))) {
                this.CollectionOwnerEvents.HorizontalOptions = LayoutOptions.Center;
            }
            this.RowCollectionOwner.Height = new GridLength(1, GridUnitType.Star);
            // Clears ResponseCode so a value stored before this page existed cannot open the login
            // popup in OnAppearing.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("ResponseCode", "");
            this.BindingContext = this._ownervm;
            NavigationPage.SetHasBackButton(this, false);
            this.ButtonClearFilters.IsEnabled = false;
            this.ButtonClearFilters.IsVisible = false;
            // No MinimumDate is set, so earlier dates stay selectable; the picker starts at the
            // current moment.
            this.DatePicker.Date = System.DateTime.Now;
            // Only a "True" payload acts: it clears the selection and rebinds the cached
            // PastOwnerEvents without loading anything new.
            Xamarin.Forms.MessagingCenter.Subscribe<string>(this, "ReloadOwnerPage", ((value) => {
                        if ((value == "True")) {
                            this._ownervm.SelectedOwnerEvent = null;
                            // Nulling first is needed because assigning the same collection
                            // instance again raises no change, so the rows would not refresh.
                            this.CollectionOwnerEvents.ItemsSource = null;
                            this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                        }
                    }));
            Xamarin.Forms.MessagingCenter.Subscribe<string>(this, "ReloadCvPastOwner", ((value) => {
                        this._ownervm.SelectedOwnerEvent = null;
                        this.CollectionOwnerEvents.ItemsSource = null;
                        this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                    }));
            Xamarin.Forms.MessagingCenter.Subscribe<string>(this, "ProfileDeleted", ((value) => {
                        this._ownervm.ClearLists();
                    }));
            // Subscribed once here, so repeated appearances add no extra handlers. With 12 past
            // events loaded, the item at index 7 appearing calls
            // ExecuteLoadMorePastOwnerEventsCommand; ReferenceEquals requires the very same
            // instance, not an equal copy.
            this.CollectionOwnerEvents.ItemAppearing += async (sender, e) => {
                if ((this._ownervm.PastOwnerEvents.Count == 0)) {
                    return;
                }
                if (((this._ownervm.PastOwnerEvents.Count >= 5) 
                            && object.ReferenceEquals((e.Item as FenleRen.Models.CollectionOwnerEvents), this._ownervm.PastOwnerEvents[(this._ownervm.PastOwnerEvents.Count - 5)]))) {
                    await this._ownervm.ExecuteLoadMorePastOwnerEventsCommand();
                }
            };
        }
        
        protected override async void OnAppearing() {
            base.OnAppearing();
            this.CollectionOwnerEvents.SelectedItem = null;
            this._ownervm.OnAppearing();
            // The && short-circuits, so when the check returns false the session comparison is
            // skipped and the page reloads. The cache is used only when the check passes and the
            // stored session user matches the user_id preference.
            if ((this._ownervm.ExecuteCheckPastOwnerEventsCommand() 
                        && (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("SessionUserId", "") == Xamarin.Essentials.Preferences.Get("user_id", "")))) {
                this.RowActivityIndic.Height = new GridLength(0);
                this.ActivIndic.IsRunning = false;
                this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                this.CollectionOwnerEvents.IsEnabled = true;
                this.CollectionOwnerEvents.IsVisible = true;               
            }
            else {
                // Storing the current user before loading lets the next appearance for the same
                // user use the cache.
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("SessionUserId", Xamarin.Essentials.Preferences.Get("user_id", ""));
                await this._ownervm.ExecuteLoadPastOwnerEventsCommand();
                // When the load leaves "Login again" in settings, the login popup is pushed
                // through the popup navigation extension, and the list handling below still runs.
                if ((Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", "") == "Login again")) {
                    await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, new PopUpPageLogin());
                }
                // A non-empty result hides the spinner and shows the list.
                if ((System.Linq.Enumerable.Count(this._ownervm.PastOwnerEvents) > 0)) {
                    this.ActivIndic.IsRunning = false;
                    this.RowActivityIndic.Height = new GridLength(0);
                    this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                    this.CollectionOwnerEvents.IsEnabled = true;
                    this.CollectionOwnerEvents.IsVisible = true;
                }
                else {
                    // The else already means the count is zero, so this hides the list and shows
                    // the empty-state prompt to create an event.
                    if ((System.Linq.Enumerable.Count(this._ownervm.PastOwnerEvents) == 0)) {
                        this.CollectionOwnerEvents.IsEnabled = false;
                        this.CollectionOwnerEvents.IsVisible = false;
                        this.RowActivityIndic.Height = new GridLength(0);
                        this.ActivIndic.IsRunning = false;
                        this.RowNotFound.Height = new GridLength(100);
                        this.NoEventFound1.Text = "Oops! You are not hosting any event";
                        this.NoEventFound2.Text = "Create one here!";
                    }
                }
            }
        }
        
        /// <summary>
        /// Navigates through the "CreateEvent" Shell route; InitializeComponent also wires it to
        /// taps on the second empty-state label.
        /// </summary>
        public async void CreateEvent(object sender, System.EventArgs eventArgs) {
            await Shell.Current.GoToAsync("CreateEvent");
        }
        
        private void TimePickerClicked(object sender, System.EventArgs e) {
            // SelectedIndex is -1 after ClearFiltersClicked, so that reset does not refilter.
            if ((this.TimePicker.SelectedIndex != -1)) {
                this.NoEventFound1.Text = "";
                this.NoEventFound2.Text = "";
                this.RowNotFound.Height = new GridLength(0);
                this.ButtonClearFilters.IsEnabled = true;
                this.ButtonClearFilters.IsVisible = true;
                if ((this.TimePicker.SelectedItem.ToString() == "Morning")) {
                    try {
                        // ToList runs the predicate inside the try, so a fullTime whose hour is
                        // not a number, or which has no second space-separated word, lands in the
                        // catch and shows the full list. For "10:05 AM" the hour is 10 and the
                        // period "AM", which counts as Morning.
                        this.CollectionOwnerEvents.ItemsSource = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(this._ownervm.PastOwnerEvents, u => (((int.Parse(u.fullTime.Split(':')[0].ToString()) < 12) 
                                            & (u.fullTime.Split(' ')[1] == "AM")))));
                    }
                    catch {
                        this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                    }
                    // ItemsSource is a non-generic sequence, so it is cast to objects before
                    // counting; zero items shows the empty-state message.
                    if ((System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(this.CollectionOwnerEvents.ItemsSource)) == 0)) {
                        this.RowNotFound.Height = new GridLength(100);
                        this.NoEventFound1.Text = "Oops! No events found!";
                        this.NoEventFound2.Text = "Create an event here";
                    }
                }
                else {
                    if ((this.TimePicker.SelectedItem.ToString() == "Afternoon")) {
                        try {
                            // Afternoon keeps PM times whose hour is 12 or below 5: "12:30 PM" and
                            // "4:59 PM" match, "5:00 PM" does not. The single | and & evaluate
                            // both hour parses for each event.
                            this.CollectionOwnerEvents.ItemsSource = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(this._ownervm.PastOwnerEvents, u => ((((int.Parse(u.fullTime.Split(':')[0].ToString()) == 12) 
                                                | (int.Parse(u.fullTime.Split(':')[0].ToString()) < 5)) 
                                                & (u.fullTime.Split(' ')[1] == "PM")))));
                        }
                        catch {
                            this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                        }
                        if ((System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(this.CollectionOwnerEvents.ItemsSource)) == 0)) {
                            this.RowNotFound.Height = new GridLength(100);
                            this.NoEventFound1.Text = "Oops! No events found!";
                            this.NoEventFound2.Text = "Create an event here";
                        }
                    }
                    else {
                        if ((this.TimePicker.SelectedItem.ToString() == "Evening")) {
                            try {
                                // Evening keeps PM hours 5 to 7, e.g. "7:15 PM".
                                this.CollectionOwnerEvents.ItemsSource = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(this._ownervm.PastOwnerEvents, u => (((4 < int.Parse(u.fullTime.Split(':')[0].ToString())) 
                                                & ((int.Parse(u.fullTime.Split(':')[0].ToString()) < 8) 
                                                & (u.fullTime.Split(' ')[1] == "PM"))))));
                            }
                            catch {
                                this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                            }
                            if ((System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(this.CollectionOwnerEvents.ItemsSource)) == 0)) {
                                this.RowNotFound.Height = new GridLength(100);
                                this.NoEventFound1.Text = "Oops! No events found!";
                                this.NoEventFound2.Text = "Create an event here";
                            }
                        }
                        else {
                            if ((this.TimePicker.SelectedItem.ToString() == "Night")) {
                                try {
                                    // Night keeps PM hours 8 to 11; a time like "12:10 AM" falls
                                    // in no bucket at all.
                                    this.CollectionOwnerEvents.ItemsSource = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(this._ownervm.PastOwnerEvents, u => (((7 < int.Parse(u.fullTime.Split(':')[0].ToString())) 
                                                        & ((int.Parse(u.fullTime.Split(':')[0].ToString()) < 12) 
                                                        & (u.fullTime.Split(' ')[1] == "PM"))))));
                                }
                                catch {
                                    this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
                                }
                                if ((System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(this.CollectionOwnerEvents.ItemsSource)) == 0)) {
                                    this.RowNotFound.Height = new GridLength(100);
                                    this.NoEventFound1.Text = "Oops! No events found!";
                                    this.NoEventFound2.Text = "Create an event here";
                                }
                            }
                        }
                    }
                }
            }
        }
        
        private void SelectedDate(object sender, System.EventArgs e) {
            this.NoEventFound1.Text = "";
            this.NoEventFound2.Text = "";
            this.RowNotFound.Height = new GridLength(0);
            this.ButtonClearFilters.IsEnabled = true;
            this.ButtonClearFilters.IsVisible = true;
            try {
                // The invariant format "MM/dd/yyyy hh:mm:ss tt" cut at the first space leaves the
                // zero-padded month/day/year text, which must equal private_event_Day exactly.
                this.CollectionOwnerEvents.ItemsSource = System.Linq.Enumerable.Where(this._ownervm.PastOwnerEvents, u => (u.private_event_Day == this.DatePicker.Date.Date.ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture).Split(' ')[0]));
            }
            catch {
                this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
            }
            // Without ToList the Where above is lazy, so this count runs the date comparison again
            // against the picker's current date.
            if ((System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(this.CollectionOwnerEvents.ItemsSource)) == 0)) {
                this.RowNotFound.Height = new GridLength(100);
                this.NoEventFound1.Text = "Oops! No events found!";
                this.NoEventFound2.Text = "Create an event here";
            }
        }
        
        private void TypePickerClicked(object sender, System.EventArgs e) {
            if ((this.TypePicker.SelectedIndex != -1)) {
                this.NoEventFound1.Text = "";
                this.NoEventFound2.Text = "";
                this.RowNotFound.Height = new GridLength(0);
                this.ButtonClearFilters.IsEnabled = true;
                this.ButtonClearFilters.IsVisible = true;
                this.ButtonClearFilters.Opacity = 1;
                // The lazy query reads TypePicker.SelectedItem each time the list is enumerated,
                // and the type must match the item text exactly, case included.
                this.CollectionOwnerEvents.ItemsSource = System.Linq.Enumerable.Where(this._ownervm.PastOwnerEvents, u => (u.private_event_Type == this.TypePicker.SelectedItem.ToString()));
                if ((System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(this.CollectionOwnerEvents.ItemsSource)) == 0)) {
                    this.RowNotFound.Height = new GridLength(100);
                    this.NoEventFound1.Text = "Oops! No events found!";
                    this.NoEventFound2.Text = "Create an event here";
                }
            }
        }
        
        /// <summary>
        /// Resetting both pickers to -1 fires their handlers, which return at once; the full list
        /// is then shown and the clear button hidden.
        /// </summary>
        private void ClearFiltersClicked(object sender, System.EventArgs e) {
            this.TimePicker.SelectedIndex = -1;
            this.TypePicker.SelectedIndex = -1;
            // The date goes back to the current moment, matching the value the constructor set.
            this.DatePicker.Date = System.DateTime.Now;
            this.NoEventFound1.Text = "";
            this.NoEventFound2.Text = "";
            this.RowNotFound.Height = new GridLength(0);
            this.CollectionOwnerEvents.ItemsSource = this._ownervm.PastOwnerEvents;
            this.ButtonClearFilters.IsEnabled = false;
            this.ButtonClearFilters.IsVisible = false;
        }
    }
}
