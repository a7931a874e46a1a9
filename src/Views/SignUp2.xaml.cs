/*
 * Runs the second sign-up page. It collects age, gender, a public description, a city and state,
 * and an optional referral code. Warnings update inline as fields change. The sign-up button
 * checks everything again, saves the values to Preferences and moves the parent SignUpTab to its
 * third page. The city comes from a popup page, which sends its choice back through the
 * "PopUpCity" message that the constructor subscribes to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ProfanityFilter;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUp2 : ContentPage
    {
        ObservableCollection<Models.CityPrediction> AddressCollection = new ObservableCollection<Models.CityPrediction>();

        public SignUp2()
        {
            InitializeComponent();

            // Tablet, desktop and TV center the sign-up stack, while phones keep the layout set in
            // XAML.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    break;
                case TargetIdiom.Tablet:
                    StackSignUp.HorizontalOptions = LayoutOptions.Center;
                    break;
                case TargetIdiom.Desktop:
                    StackSignUp.HorizontalOptions = LayoutOptions.Center;
                    break;
                case TargetIdiom.TV:
                    StackSignUp.HorizontalOptions = LayoutOptions.Center;
                    break;
                default:
                    break;
            }

            LabelTitlePage.Text = "Thanks!\nWe need a bit more information";

            // The popup sends a SelectedCity under this message key, and its text fills the city
            // field, which the submit handler later splits on a comma.
            MessagingCenter.Subscribe<Models.SelectedCity>(this, "PopUpCity", (value) =>
            {
                string value2 = value.Myvalue;
                EntCitySearch.Text = value2;
            });

            NavigationPage.SetHasBackButton(this, false);

            EntRefCode.Placeholder = "Have friend referral code?\nEnter it here";

            // The saved gender is read back from this list by SelectedIndex, so the index and the
            // text stay paired.
            EntGender.ItemsSource = new List<String>()
            {
                "Gender neutral", "Non-binary", "Other", "Pangender", "Self-identified female",
                "Self-identified male"
            };
        }

        /// <summary>
        /// Sets the GenderFired flag on every selection change, and shows the warning only when
        /// nothing is selected (index -1). The submit handler is the one that clears it.
        /// </summary>
        void OnGenderSelectedIndexChanged(object sender, EventArgs e)
        {
            var index = EntGender.SelectedIndex;

            Preferences.Set("GenderFired", "true");

            Label genderPick = new Label();
            genderPick.SetBinding(Label.TextProperty, new Binding("SelectedItem", source: EntGender));

            if (index != -1)
            {
                genderPick.Text = (string)EntGender.ItemsSource[index];
            }

            else if (index == -1)
            {
                GenderWarning.Text = "Please make a selection";
            }
        }

        /// <summary>
        /// A blank field asks for a description, and 1 to 49 characters shows the length warning.
        /// For example, 49 characters warns and 50 clears. The warning does not block submission,
        /// so the length is checked again on submit.
        /// </summary>
        void UserDescriptionChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(EntDescription.Text))
            {
                DescriptionWarning.Text = "Please enter a public description";
            }

            else if (EntDescription.Text.Length < 50)
            {
                DescriptionWarning.Text = "Your profile description must be at least 50 characters";
            }

            else
            {
                DescriptionWarning.Text = string.Empty;
            }
        }

        /// <summary>
        /// Only emptiness is checked here. Parsing the number and the minimum age happen on submit.
        /// </summary>
        void EntAge_Changed(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(EntAge.Text))
            {
                AgeWarning.Text = "Please enter your age";
            }

            else
            {
                AgeWarning.Text = "";
            }
        }

        /// <summary>
        /// The awaited call only shows the popup, and the chosen city arrives later through the
        /// MessagingCenter subscription.
        /// </summary>
        async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            PopUpPageCitySearch popUpPage = new PopUpPageCitySearch();
            await Navigation.PushPopupAsync(popUpPage);
        }

        /// <summary>
        /// Closes this modal first, so the sign-up page does not stay under the login page.
        /// </summary>
        async void TapLogin(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
            await Navigation.PushModalAsync(new NavigationPage(new LoginPage()));
        }

        async void btnSignUp2_clicked(object sender, EventArgs e)
        {
            // The city counts as chosen only when its text differs from the literal "City, State".
            if (!string.IsNullOrEmpty(EntAge.Text) && EntGender.SelectedIndex != -1 && !string.IsNullOrEmpty(EntDescription.Text) && EntCitySearch.Text != "City, State")
            {
                // Adds these words to the filter's list in both lowercase and capitalized forms.
                var profanityFilter = new ProfanityFilter.ProfanityFilter();
                profanityFilter.AddProfanity("dick");
                profanityFilter.AddProfanity("Dick");

                profanityFilter.AddProfanity("shit");
                profanityFilter.AddProfanity("Shit");

                profanityFilter.AddProfanity("fuck");
                profanityFilter.AddProfanity("Fuck");

                // The referral code is saved before the checks below, so it stays stored even when
                // a later check returns early.
                if (EntRefCode.Text != null)
                {
                    var referralCode = EntRefCode.Text;
                    Preferences.Set("FriendRefCode", referralCode);
                }

                if (EntDescription.Text.Length < 50)
                {
                    DescriptionWarning.Text = "Your profile description must be at least 50 characters";

                    return;
                }

                if (profanityFilter.DetectAllProfanities(EntDescription.Text).Count() == 0)
                {
                    DescriptionWarning.Text = "";
                    // Input that does not parse, such as "abc" or a number too large for int,
                    // becomes 0. That fails the age test and shows the under-18 message.
                    int age;
                    try
                    {
                        age = int.Parse(EntAge.Text);
                    }
                    catch
                    {
                        age = 0;
                    }

                    // Age 18 or more passes, while 17 reaches the else branch.
                    if (age > 17)
                    {
                        int selectedIndex = EntGender.SelectedIndex;
                        string userDescription = EntDescription.Text;

                        // These values are written before the city is parsed, so they stay saved
                        // even if parsing fails below.
                        Preferences.Set("user_Description", userDescription);
                        Preferences.Set("age", age);
                        Preferences.Set("gender", (string)EntGender.ItemsSource[selectedIndex]);

                        try
                        {
                            // "Austin, TX" gives the city "Austin" and the state "TX". Text with
                            // no comma throws at index 1 and is caught below as a missing city.
                            // Anything after a second comma is ignored.
                            string[] locationArray = EntCitySearch.Text.Split(',');

                            var city = locationArray[0];
                            var state = locationArray[1];
                            city = city.Trim();
                            state = state.Trim();

                            Preferences.Set("city", city);
                            Preferences.Set("state", state);

                            MissingInfoWarning.Text = string.Empty;
                            AgeWarning.Text = string.Empty;
                            GenderWarning.Text = string.Empty;
                            CityWarning.Text = string.Empty;

                            var parent = (SignUpTab)this.Parent;

                            // Moves to the third tab of the parent and greys the icon of the step
                            // tracked by iconColor2.
                            parent.CurrentPage = parent.Children[2];

                            parent.iconColor2 = Color.DarkGray;
                        }
                        catch (Exception)
                        {
                            CityWarning.Text = "Please make a selection";
                            MissingInfoWarning.Text = "Please complete all fields";
                        }
                    }

                    else
                    {
                        MissingInfoWarning.Text = "You must be at least 18 to sign up";
                    }
                }
                else
                {
                    // Shows the description with detected words masked, and submission stays
                    // blocked until the user removes them.
                    EntDescription.Text = profanityFilter.CensorString(EntDescription.Text);

                    DescriptionWarning.Text = "Please replace all censored terms in your profile description";
                }
            }

            else
            {
                // Any empty required field, or a city left as "City, State", leaves the
                // field-specific warnings as they are.
                MissingInfoWarning.Text = "Please complete all fields";
            }
        }
    }
}
