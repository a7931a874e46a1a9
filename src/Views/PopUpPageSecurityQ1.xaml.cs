/*
 * Shows a popup where the user picks one of twelve fixed security questions, each shown as a radio
 * button. The constructor builds the buttons into the XAML container ListofQ and pre-checks the
 * one whose text exactly equals the string passed in. On confirm, Button_ClickedQ takes the first
 * checked button, broadcasts its text through MessagingCenter under the message "SecQ1" and closes
 * the popup. If nothing is checked, it writes a warning to the XAML label QWarning instead. The
 * back handler closes the popup without sending anything.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using FenleRen;
using FenleRen.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using FenleRen.Models;
using System.Runtime.CompilerServices;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageSecurityQ1 : PopupPage
    {
        List<Model> listType = new List<Model>();

        /// <summary>
        /// The twelve buttons are fields so that the confirm handler can read their IsChecked state
        /// after the constructor has set them up; no GroupName is set, so any grouping between them
        /// comes from sharing the ListofQ parent.
        /// </summary>
        RadioButton rbtn1 = new RadioButton();
        RadioButton rbtn2 = new RadioButton();
        RadioButton rbtn3 = new RadioButton();
        RadioButton rbtn4 = new RadioButton();
        RadioButton rbtn5 = new RadioButton();
        RadioButton rbtn6 = new RadioButton();
        RadioButton rbtn7 = new RadioButton();
        RadioButton rbtn8 = new RadioButton();
        RadioButton rbtn9 = new RadioButton();
        RadioButton rbtn10 = new RadioButton();
        RadioButton rbtn11 = new RadioButton();
        RadioButton rbtn12 = new RadioButton();

        /// <summary>
        /// SelectedQ is the question text to show as already chosen; text that matches no question
        /// leaves every button unchecked.
        /// </summary>
        public PopUpPageSecurityQ1(string SelectedQ)
        {
           InitializeComponent();

            // Tapping outside the popup does not dismiss it, so only the confirm and back handlers
            // close it.
            this.CloseWhenBackgroundIsClicked = false;
            // Clearing first means ListofQ holds exactly the twelve buttons added below, whatever
            // the XAML put there.
            ListofQ.Children.Clear();
            // Turning null into an empty string keeps the comparisons below simple; the empty
            // string matches none of the twelve texts, so no button starts checked.
            if (SelectedQ == null)
                SelectedQ = string.Empty;

            rbtn1.IsVisible = true;
            rbtn1.Content = "What is your oldest child’s middle name?";
            rbtn1.FontSize = 14;
            // This is an exact, case-sensitive string comparison, so the caller must pass the text
            // character for character. The apostrophes differ between questions: this one uses a
            // typographic ’, while questions 11 and 12 use a straight '.
            if (SelectedQ == "What is your oldest child’s middle name?")
            {
                rbtn1.IsChecked = true;
            }
            // The order of these Add calls is the order the questions appear on screen, and also
            // the order in which the confirm handler tests them.
            ListofQ.Children.Add(rbtn1);

            rbtn2.IsVisible = true;
            rbtn2.Content = "In what city or town did you meet your spouse/significant other?";
            rbtn2.FontSize = 14;
            if (SelectedQ == "In what city or town did you meet your spouse/significant other?")
            {
                rbtn2.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn2);

            rbtn3.IsVisible = true;
            rbtn3.Content = "What was your favorite elementary school teacher’s name?";
            rbtn3.FontSize = 14;
            if (SelectedQ == "What was your favorite elementary school teacher’s name?")
            {
                rbtn3.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn3);

            rbtn4.IsVisible = true;
            rbtn4.Content = "What was your first car’s make and model? (e.g. Ford Taurus)?";
            rbtn4.FontSize = 14;
            if (SelectedQ == "What was your first car’s make and model? (e.g. Ford Taurus)?")
            {
                rbtn4.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn4);
            
            rbtn5.IsVisible = true;
            rbtn5.Content = "What was your childhood nickname?";
            rbtn5.FontSize = 14;
            if (SelectedQ == "What was your childhood nickname?")
            {
                rbtn5.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn5);

            rbtn6.IsVisible = true;
            rbtn6.Content = "What is the name of your favorite childhood friend?";
            rbtn6.FontSize = 14;
            if (SelectedQ == "What is the name of your favorite childhood friend?")
            {
                rbtn6.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn6);

            rbtn7.IsVisible = true;
            rbtn7.Content = "What street did you live on in third grade?";
            rbtn7.FontSize = 14;
            if (SelectedQ == "What street did you live on in third grade?")
            {
                rbtn7.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn7);

            rbtn8.IsVisible = true;
            rbtn8.Content = "What school did you attend for sixth grade?";
            rbtn8.FontSize = 14;
            if (SelectedQ == "What school did you attend for sixth grade?")
            {
                rbtn8.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn8);

            rbtn9.IsVisible = true;
            rbtn9.Content = "What was the name of your first stuffed animal?";
            rbtn9.FontSize = 14;
            if (SelectedQ == "What was the name of your first stuffed animal?")
            {
                rbtn9.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn9);

            rbtn10.IsVisible = true;
            rbtn10.Content = "What is the first name of the boy or girl that you first kissed?";
            rbtn10.FontSize = 14;
            if (SelectedQ == "What is the first name of the boy or girl that you first kissed?")
            {
                rbtn10.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn10);

            rbtn11.IsVisible = true;
            rbtn11.Content = "What is your maternal grandmother's maiden name?";
            rbtn11.FontSize = 14;
            if (SelectedQ == "What is your maternal grandmother's maiden name?")
            {
                rbtn11.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn11);

            rbtn12.IsVisible = true;
            rbtn12.Content = "What is the name of a college you applied to but didn't attend?";
            rbtn12.FontSize = 14;
            if (SelectedQ == "What is the name of a college you applied to but didn't attend?")
            {
                rbtn12.IsChecked = true;
            }
            ListofQ.Children.Add(rbtn12);
        }
        /// <summary>
        /// Tests the buttons from rbtn1 to rbtn12 and acts only on the first one checked. Exactly
        /// one of three outcomes happens: send and close, or show a warning.
        /// </summary>
        async void Button_ClickedQ(System.Object sender, EventArgs e)
        {
            if (rbtn1.IsChecked)
            {
                // MessagingCenter.Send here uses string as the sender type, so only subscribers
                // registered for a string sender and "SecQ1" receive it; the payload is the
                // question text set as Content in the constructor.
                MessagingCenter.Send(rbtn1.Content.ToString(), "SecQ1");
                // The message is sent before the popup is closed. Any exception from PopPopupAsync
                // is swallowed, so subscribers still get the text even if the close fails.
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn2.IsChecked)
            {
                // The branches for rbtn2 to rbtn12 repeat the same send-then-close steps, each
                // with its own button's text.
                MessagingCenter.Send(rbtn2.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn3.IsChecked)
            {
                MessagingCenter.Send(rbtn3.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn4.IsChecked)
            {
                MessagingCenter.Send(rbtn4.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn5.IsChecked)
            {
                MessagingCenter.Send(rbtn5.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn6.IsChecked)
            {
                MessagingCenter.Send(rbtn6.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn7.IsChecked)
            {
                MessagingCenter.Send(rbtn7.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn8.IsChecked)
            {
                MessagingCenter.Send(rbtn8.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn9.IsChecked)
            {
                MessagingCenter.Send(rbtn9.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn10.IsChecked)
            {
                MessagingCenter.Send(rbtn10.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn11.IsChecked)
            {
                MessagingCenter.Send(rbtn11.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else if (rbtn12.IsChecked)
            {
                MessagingCenter.Send(rbtn12.Content.ToString(), "SecQ1");
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch
                {
                }
            }
            else
            {
                // With no button checked, nothing is sent and the popup stays open, so the user
                // can choose and press confirm again.
                QWarning.Text = "Select a security question";
            }
            
        }

        /// <summary>
        /// Closes the popup without sending a "SecQ1" message, so subscribers get no new question.
        /// </summary>
        async void GoBackButtonClicked(System.Object sender, EventArgs e)
        {
            try
            {
                // As in the confirm path, any exception from closing is discarded.
                await Navigation.PopPopupAsync();
            }
            catch
            {
            }
        }
    }
}
