/*
 * First step of a sign-up form that gathers a name, user ID, email, password with confirmation,
 * and two security questions with answers. Each entry's text-changed handler updates its own
 * warning label as the user types. Question choices arrive as MessagingCenter string messages and
 * are kept in SelectedQ1 and SelectedQ2. The submit handler re-checks every field together with
 * the warning labels; on success it writes all values to Preferences and moves the parent
 * SignUpTab to its second child, otherwise it flags a single problem.
 */
using System;
using System.ComponentModel.DataAnnotations;

using FenleRen.Services;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignUp : ContentPage
	{
		public string SelectedQ1 { get; set; }
		public string SelectedQ2 { get; set; }
		public string UserIdInUse { get; set; }
		public SignUp()
		{
			InitializeComponent();
			// Kept as the text "true" or "false", not a bool, and saved to Preferences in that
			// form on submit.
			UserIdInUse = "false";

			// Phones keep the layout from XAML; tablet, desktop and TV center the form
			// horizontally.
			if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
			{
				StackSignUp.HorizontalOptions = LayoutOptions.Center;
			}

			LabelTitlePage.Text = "Welcome to Kadwi!\nLet's get you started";

			// The first pick cannot clash because SelectedQ2 starts null. On a clash the label
			// still shows the chosen text, but SelectedQ1 becomes "", which fails the
			// IsNullOrEmpty check on submit.
			MessagingCenter.Subscribe<string>(this, "SecQ1", (value) =>
			{
				if (value != null)
				{
					SelectedQ1 = value;
					SecurityQ1.Text = value;
					SecurityQ1Warning.Text = string.Empty;
					if (SelectedQ1 != null && SelectedQ2 != null)
					{
						if (SelectedQ1 == SelectedQ2)
						{
							SecurityQ1Warning.Text = "Please pick different security questions";
							SelectedQ1 = string.Empty;
						}
					}
				}
			});

			// Mirrors the SecQ1 handler. If both picks match, only the selection just made is
			// cleared and warned.
			MessagingCenter.Subscribe<string>(this, "SecQ2", (value) =>
			{
				if (value != null)
				{
					SelectedQ2 = value;
					SecurityQ2.Text = value;
					SecurityQ2Warning.Text = string.Empty;
					if (SelectedQ1 != null && SelectedQ2 != null)
					{
						if (SelectedQ1 == SelectedQ2)
						{
							SecurityQ2Warning.Text = "Please pick different security questions";
							SelectedQ2 = string.Empty;
						}
					}
				}
			});

		}

		async void Q1Clicked(object sender, EventArgs e)
		{
			// The current selection, which may be null or "", is passed to the popup.
			await Navigation.PushPopupAsync(new PopUpPageSecurityQ1(SelectedQ1));
		}

		void RespSecurityQ1_Changed(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.RespSecurityQ1.Text))
			{
				RespSecurityQ1Warning.Text = "Please answer security question 1";
			}
			else
			{
				RespSecurityQ1Warning.Text = "";
			}
		}

		async void Q2Clicked(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new PopUpPageSecurityQ2(SelectedQ2));
		}

		void RespSecurityQ2_Changed(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.RespSecurityQ2.Text))
			{
				RespSecurityQ2Warning.Text = "Please answer security question 2";
			}
			else
			{
				RespSecurityQ2Warning.Text = "";
			}
		}

		void EntName_Changed(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.EntName.Text))
			{
				NameWarning.Text = "Please enter your first name";
			}
			else
			{
				NameWarning.Text = "";
			}
		}

		void EntEmail_Changed(object sender, TextChangedEventArgs e)
		{
			var emailAttribute = new EmailAddressAttribute();
			if (!string.IsNullOrEmpty(this.EntEmail.Text))
			{
				if (!emailAttribute.IsValid(this.EntEmail.Text))
				{
					EmailWarning.Text = "Please enter a valid email address";
				}
				else
				{
					EmailWarning.Text = "";
				}
			}
			else
			{
				EmailWarning.Text = "Please enter a valid email address";
			}
		}

		/// <summary>
		/// Calls APIService.CheckUniqID on every keystroke. A true result means the ID is taken and
		/// leaves a non-empty warning, which blocks submit.
		/// </summary>
		async void EntUniqID_Changed(object sender, TextChangedEventArgs e)
        {
			if (!string.IsNullOrEmpty(this.EntUniqID.Text))
            {
				var unique = await APIService.CheckUniqID(this.EntUniqID.Text);
				if (unique)
				{
					UserIdInUse = "true";
					UniqIDWarning.Text = "User ID already taken";
				}
				else if(!unique)
                {
					UserIdInUse = "false";
					UniqIDWarning.Text = "";
                }
            }
            else 
            {
				// An empty ID resets the flag, because there is nothing to be taken.
				UserIdInUse = "false";
				UniqIDWarning.Text = "Please enter a user ID";
            }
		}

		void EntPassword_Changed(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.EntPassword.Text))
			{
				PasswordWarning.Text = "Please enter a password";
			}
			else
			{
				PasswordWarning.Text = "";
			}
		}

		void EntPassword2_Changed(object sender, TextChangedEventArgs e)
		{
			// Runs only when the confirmation changes. A later edit of the first password is
			// caught only by the submit check.
			if (EntConfirmPassword.Text != EntPassword.Text)
			{
				PasswordConfirmWarning.Text = "Warning: different passwords!";
			}
			else if (EntConfirmPassword.Text == EntPassword.Text)
			{
				PasswordConfirmWarning.Text = "";
			}
		}

		async void TapLogin(object sender, EventArgs e)
		{
			// Closes this modal page first, then opens the login page as a new modal inside its
			// own NavigationPage.
			await Navigation.PopModalAsync();
			await Navigation.PushModalAsync(new NavigationPage(new LoginPage()));
		}

		void btnSignUp1_clicked(object sender, EventArgs e)
		{
			var emailAttribute = new EmailAddressAttribute();
			#region We cover known cases but we never know
			// The warning labels are compared with "" exactly, not with IsNullOrEmpty. So they
			// pass only once their handlers have cleared them, and a standing "User ID already
			// taken" blocks submit.
			if (NameWarning.Text == "" && !string.IsNullOrEmpty(this.EntName.Text)
				&& UniqIDWarning.Text == "" && !string.IsNullOrEmpty(this.EntUniqID.Text)
				&& EmailWarning.Text == "" && !string.IsNullOrEmpty(this.EntEmail.Text)
				&& emailAttribute.IsValid(this.EntEmail.Text)
				&& !string.IsNullOrEmpty(this.EntPassword.Text)
				&& !string.IsNullOrEmpty(this.EntConfirmPassword.Text)
				&& this.EntPassword.Text == this.EntConfirmPassword.Text
				&& !string.IsNullOrEmpty(this.SelectedQ1)
				&& !string.IsNullOrEmpty(this.RespSecurityQ1.Text)
				&& !string.IsNullOrEmpty(this.SelectedQ2)
				&& !string.IsNullOrEmpty(this.RespSecurityQ2.Text)
				&& string.IsNullOrEmpty(this.SecurityQ1Warning.Text)
				&& string.IsNullOrEmpty(this.SecurityQ2Warning.Text)
				&& this.SelectedQ1 != this.SelectedQ2
			)
			{
				Preferences.Set("username", this.EntName.Text.ToString());
				Preferences.Set("uniqID", this.EntUniqID.Text.ToString());
				Preferences.Set("email", this.EntEmail.Text.ToString());
				Preferences.Set("UserIdInUse", UserIdInUse);
				Preferences.Set("password", this.EntPassword.Text.ToString());
				Preferences.Set("Confirmpassword", this.EntConfirmPassword.Text.ToString());
				Preferences.Set("SelectedQ1", this.SelectedQ1.ToString());
				Preferences.Set("AnswerSecQ1", this.RespSecurityQ1.Text.ToString());
				Preferences.Set("SelectedQ2", this.SelectedQ2.ToString());
				Preferences.Set("AnswerSecQ2", this.RespSecurityQ2.Text.ToString());

				// Assumes this page's Parent is a SignUpTab; Children[1] is its second page.
				var parent = Parent as SignUpTab;
				parent.CurrentPage = parent.Children[1];


				parent.iconColor1 = Color.DarkGray;
			}
			else
			{
				// Reports only the first failing check, in this order. Example: both passwords
				// empty are equal, so the mismatch branch is skipped and "Please enter a password"
				// is shown. If every field passes but a warning label is still set, no branch runs
				// and the existing warning stays.
				if (string.IsNullOrEmpty(this.EntName.Text))
				{
					NameWarning.Text = "Please enter your name";
				}
				else if (string.IsNullOrEmpty(this.EntUniqID.Text))
				{
					UniqIDWarning.Text = "Please enter a unique username";
				}
				else if (string.IsNullOrEmpty(this.EntEmail.Text) || !emailAttribute.IsValid(this.EntEmail.Text))
				{
					EmailWarning.Text = "Please enter a valid email address";
				}
				else if (this.EntPassword.Text != this.EntConfirmPassword.Text)
				{
					PasswordConfirmWarning.Text = "Warning: different passwords";
				}
				else if (string.IsNullOrEmpty(this.EntPassword.Text))
				{
					PasswordWarning.Text = "Please enter a password";
				}
				else if (string.IsNullOrEmpty(this.EntConfirmPassword.Text))
				{
					PasswordConfirmWarning.Text = "Please confirm your password";
				}
				else if (string.IsNullOrEmpty(this.SelectedQ1))
				{
					SecurityQ1Warning.Text = "Please pick security question 1";
				}
				else if (string.IsNullOrEmpty(this.SelectedQ2))
				{
					SecurityQ2Warning.Text = "Please pick security question 2";
				}
				else if (SelectedQ1 == SelectedQ2)
				{
					SecurityQ2Warning.Text = "Please pick different security questions";
				}
				else if (string.IsNullOrEmpty(this.RespSecurityQ1.Text))
				{
					RespSecurityQ1Warning.Text = "Please answer security question 1";
				}
				else if (string.IsNullOrEmpty(this.RespSecurityQ2.Text))
				{
					RespSecurityQ2Warning.Text = "Please answer security question 2";
				}
			}
            #endregion
		}
	}
}
