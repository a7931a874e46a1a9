/*
 * Runs one sign-up step where the user sets preferences in eleven categories (Movies, TV, Books,
 * Music, Sports, Work, Hobbies, Activities, Comm, Family, Conversation). Each category's click
 * handler opens its own popup. The constructor subscribes to MessagingCenter messages named after
 * the categories, and a "true" payload dims that category's grid. The continue handler reads
 * CrossSettings under the same eleven keys. It moves the parent SignUpTab to its fourth child only
 * when every key holds a non-empty string, and otherwise shows an alert and stays on this page.
 */
using System;
using System.Collections.Generic;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;



namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPref : ContentPage
    {
        public UserPref()
        {

            InitializeComponent();

            // On tablet, desktop and TV idioms the preference stack takes only its needed width
            // and sits centred; on phones it keeps the layout options set in XAML.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                StackPref.HorizontalOptions = LayoutOptions.Center;
            }

            // The embedded newline splits the title into a short heading line and an instruction
            // line.
            LabelTitlePage.Text = "Almost done!\n" +
                "Select your preferences and what is most relevant to you";

            //************************************************************************
            //SUBSCRIBE METHODS - USED TO CHANGE GRID OPACITY IF PREFERENCE IS SELECTED
            //************************************************************************
            MessagingCenter.Subscribe<String>(this, "Movies", (value) => {

                // Only the exact string "true" dims the grid, and nothing on this page resets
                // opacity to 1, so a dimmed grid stays dimmed while the page exists.
                if (value == "true")
                {
                    GridMovies.Opacity = 0.5;
                }
            });


            MessagingCenter.Subscribe<String>(this, "TV", (value) => {

                if (value == "true")
                {
                    GridTV.Opacity = 0.5;
                }

            });

            MessagingCenter.Subscribe<String>(this, "Books", (value) => {

                if (value == "true")
                {
                    GridBooks.Opacity = 0.5;
                }

            });

            MessagingCenter.Subscribe<String>(this, "Music", (value) => {

                if (value == "true")
                {
                    GridMusic.Opacity = 0.5;
                }

            });

            MessagingCenter.Subscribe<String>(this, "Sports", (value) => {

                if (value == "true")
                {
                    GridSports.Opacity = 0.5;
                }
            });

            MessagingCenter.Subscribe<String>(this, "Work", (value) => {

                if (value == "true")
                {
                    GridWork.Opacity = 0.5;
                }
            });

            MessagingCenter.Subscribe<String>(this, "Hobbies", (value) => {

                if (value == "true")
                {
                    GridHobbies.Opacity = 0.5;
                }

            });

            MessagingCenter.Subscribe<String>(this, "Activities", (value) => {

                if (value == "true")
                {
                    // The "Activities" message drives GridGroup, so renaming either the message or
                    // the grid means updating this pairing by hand.
                    GridGroup.Opacity = 0.5;
                }
            });

            MessagingCenter.Subscribe<String>(this, "Comm", (value) => {

                if (value == "true")
                {
                    GridComm.Opacity = 0.5;
                }
            });

            MessagingCenter.Subscribe<String>(this, "Family", (value) => {

                if (value == "true")
                {
                    GridFamily.Opacity = 0.5;
                }
            });

            MessagingCenter.Subscribe<String>(this, "Conversation", (value) => {

                if (value == "true")
                {
                    GridConversation.Opacity = 0.5;
                }
            });

            // Hides the navigation bar's back arrow when the page is shown inside a
            // NavigationPage, so this step can't be left that way.
            NavigationPage.SetHasBackButton(this, false);

        }


        //*******************************************
        //METHODS TO TRIGGER POP UPS
        //*******************************************


        async void ClickedMovies(object sender, EventArgs e)
        {
            // Each tap builds a fresh popup instance and pushes it with animation; the await
            // covers only the push, so this handler returns while the popup is still open.
            await Navigation.PushPopupAsync(new PopUpPage(), true);
        }

        async void ClickedTV(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageTV(), true);
        }

        async void ClickedBooks(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageBooks(), true);
        }

        async void ClickedMusic(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageMusic(), true);
        }

        async void ClickedSports(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageSports(), true);
        }

        async void ClickedWork(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageWork(), true);
        }

        async void ClickedHobbies(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageHobbies(), true);
        }

        async void ClickedActiv(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageActiv(), true);
        }
        async void ClickedComm(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageComm(), true);
        }

        async void ClickedFamily(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageFamily(), true);
        }

        async void ClickedConversation(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageConversation(), true);
        }

        //********************************************
        //MISC METHODS
        //********************************************

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void TapLogin(object sender, EventArgs e)
        {
            // The current modal is popped before the login page is pushed, so login replaces it
            // rather than stacking above it; wrapping LoginPage in a NavigationPage gives it its
            // own navigation stack.
            await Navigation.PopModalAsync();
            await Navigation.PushModalAsync(new NavigationPage(new LoginPage()));

        }

        //***************************************
        //METHOD TO CONFIRM VALUES AND MOVE ON TO NEXT TAB
        //****************************************

        async void btnSignUp3_clicked(object sender, System.EventArgs e)
        {

            // A missing key falls back to the empty string and fails its check. The single &
            // evaluates all eleven lookups even after one fails, with the same result as &&. For
            // example, if only "Family" is unset, the whole condition is false and the alert runs.
            if ((CrossSettings.Current.GetValueOrDefault("Movies", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("TV", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Books", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Music", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Sports", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Work", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Hobbies", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Activities", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Comm", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Family", string.Empty) != "") &
                (CrossSettings.Current.GetValueOrDefault("Conversation", string.Empty) != ""))
            {
                // Requires this page to sit directly inside a SignUpTab that has at least four
                // children; Children[3] is the fourth, zero-based.
                var parent = Parent as SignUpTab;
                parent.CurrentPage = parent.Children[3];
                parent.iconColor3 = Color.DarkGray;
            }

            else
            {
                // The alert is awaited, and the user stays on this page so unanswered categories
                // can still be filled in.
                await DisplayAlert("Oops!", "Please enter at least one answer for each category!", "Go back");

            }

        }
    }
}
