/*
 * Builds the sign-up page's visual tree in code. A full-screen background image sits under a
 * scroll view that holds a logo, a title frame, two frosted form frames (account fields, then two
 * security questions with answers), a login link and a gradient confirm button. Small static
 * factories make each repeated control, and PlatformValue picks Android, iOS or other values. Each
 * entry is followed by an underline and a warning label kept in a field, and entries, question
 * headers, link and button are hooked to the partial class's handlers.
 */
using System;
using FenleRen.Renderers;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;

namespace FenleRen.Views {

    public partial class SignUp : ContentPage {

        /// <summary>
        /// Children are added in display order. The background goes into the grid first, so the
        /// scroll view, sharing its single cell, draws on top of it.
        /// </summary>
        private void InitializeComponent() {
            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var backgroundImage = new Image {
                Source = "Space_background_dark_rev.jpg",
                Aspect = Aspect.AspectFill
            };
            rootGrid.Children.Add(backgroundImage);

            var scrollView = new ScrollView {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always
            };

            StackSignUp = new StackLayout {
                Margin = new Thickness(0, 0, 0, 10),
                Spacing = 17,
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var logoImage = new Image {
                Source = "callevio_butterf.png",
                ScaleX = 0.75,
                ScaleY = 0.75,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, -10, 0, 0)
            };
            StackSignUp.Children.Add(logoImage);

            SharpnadoFrame = new MaterialFrame {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Visual = VisualMarker.Material,
                CornerRadius = 30f,
                HasShadow = true,
                Padding = new Thickness(10),
                Style = (Style)Application.Current.Resources["AcrylicFrame"],
                Margin = new Thickness(0, -20, 0, 10),
                WidthRequest = PlatformValue(300.0, 200.0, -1.0)
            };

            LabelTitlePage = new Label {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                TextColor = Color.DarkSlateGray,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            LabelTitlePage.FontSize = Device.GetNamedSize(NamedSize.Default, LabelTitlePage);
            SharpnadoFrame.Content = LabelTitlePage;
            StackSignUp.Children.Add(SharpnadoFrame);

            var accountStack = CreateFormStack();

            EntName = CreateEntry("First name", new Thickness(40, 10, 40, 0), false);
            EntName.TextChanged += EntName_Changed;
            accountStack.Children.Add(EntName);
            accountStack.Children.Add(CreateEntryUnderline());
            NameWarning = CreateWarningLabel();
            accountStack.Children.Add(NameWarning);

            EntUniqID = CreateEntry("User ID", new Thickness(40, 0, 40, 0), false);
            EntUniqID.TextChanged += EntUniqID_Changed;
            accountStack.Children.Add(EntUniqID);
            accountStack.Children.Add(CreateEntryUnderline());
            UniqIDWarning = CreateWarningLabel();
            accountStack.Children.Add(UniqIDWarning);

            EntEmail = CreateEntry("Email", new Thickness(40, 0, 40, 0), false);
            EntEmail.Keyboard = Keyboard.Email;
            EntEmail.TextChanged += EntEmail_Changed;
            accountStack.Children.Add(EntEmail);
            accountStack.Children.Add(CreateEntryUnderline());
            EmailWarning = CreateWarningLabel();
            accountStack.Children.Add(EmailWarning);

            EntPassword = CreateEntry("Password", new Thickness(40, 0, 40, 0), true);
            EntPassword.TextChanged += EntPassword_Changed;
            accountStack.Children.Add(EntPassword);
            accountStack.Children.Add(CreateEntryUnderline());
            PasswordWarning = CreateWarningLabel();
            accountStack.Children.Add(PasswordWarning);

            EntConfirmPassword = CreateEntry("Confirm password", new Thickness(40, 0, 40, 0), true);
            EntConfirmPassword.TextChanged += EntPassword2_Changed;
            accountStack.Children.Add(EntConfirmPassword);
            accountStack.Children.Add(CreateEntryUnderline());
            PasswordConfirmWarning = CreateWarningLabel();
            accountStack.Children.Add(PasswordConfirmWarning);

            StackSignUp.Children.Add(CreateFormFrame(accountStack));

            var securityStack = CreateFormStack();
            var answerMargin = PlatformValue(new Thickness(40, 0, 40, 10), new Thickness(40, 10, 40, 0), new Thickness(0));

            SecurityQ1 = CreateQuestionLabel("Security Question 1");
            SecurityQ1Warning = CreateWarningLabel();
            securityStack.Children.Add(CreateQuestionHeader(SecurityQ1, SecurityQ1Warning, Q1Clicked));

            RespSecurityQ1 = CreateEntry("Question 1 Answer", answerMargin, true);
            RespSecurityQ1.TextChanged += RespSecurityQ1_Changed;
            securityStack.Children.Add(RespSecurityQ1);
            securityStack.Children.Add(CreateEntryUnderline());
            RespSecurityQ1Warning = CreateWarningLabel();
            securityStack.Children.Add(RespSecurityQ1Warning);

            SecurityQ2 = CreateQuestionLabel("Security Question 2");
            SecurityQ2Warning = CreateWarningLabel();
            securityStack.Children.Add(CreateQuestionHeader(SecurityQ2, SecurityQ2Warning, Q2Clicked));

            RespSecurityQ2 = CreateEntry("Question 2 Answer", answerMargin, true);
            RespSecurityQ2.TextChanged += RespSecurityQ2_Changed;
            securityStack.Children.Add(RespSecurityQ2);
            securityStack.Children.Add(CreateEntryUnderline());
            RespSecurityQ2Warning = CreateWarningLabel();
            securityStack.Children.Add(RespSecurityQ2Warning);

            StackSignUp.Children.Add(CreateFormFrame(securityStack));

            var loginStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0)
            };
            loginStack.Children.Add(new Label {
                Text = "Already have an account?",
                TextColor = Color.White
            });
            var loginLink = new Label {
                Text = "Click here",
                TextDecorations = TextDecorations.Underline,
                TextColor = Color.White
            };
            LblLogin = new TapGestureRecognizer();
            LblLogin.Tapped += TapLogin;
            loginLink.GestureRecognizers.Add(LblLogin);
            loginStack.Children.Add(loginLink);
            StackSignUp.Children.Add(loginStack);

            btnSignUp1 = new Button {
                VerticalOptions = LayoutOptions.Center,
                Text = "Confirm",
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 0, 20),
                CornerRadius = 20
            };
            btnSignUp1.SetBinding(Button.CommandProperty, "LoginCommand");
            btnSignUp1.Clicked += btnSignUp1_clicked;
            var buttonGradient = new LinearGradientBrush {
                EndPoint = new Point(1, 0)
            };
            buttonGradient.GradientStops.Add(new GradientStop { Color = Color.FromHex("#FFA72F"), Offset = 0.1f });
            buttonGradient.GradientStops.Add(new GradientStop { Color = Color.FromHex("#FF416C"), Offset = 1f });
            btnSignUp1.Background = buttonGradient;
            StackSignUp.Children.Add(btnSignUp1);

            scrollView.Content = StackSignUp;
            rootGrid.Children.Add(scrollView);
            Content = rootGrid;
        }

        /// <summary>
        /// Picks a value by the running platform. For example, PlatformValue(300.0, 200.0, -1.0)
        /// gives 200 on iOS, and -1 elsewhere leaves the width request unset.
        /// </summary>
        private static T PlatformValue<T>(T android, T iOS, T fallback) {
            switch (Device.RuntimePlatform) {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return fallback;
            }
        }

        /// <summary>
        /// Wraps one form section in a blurred acrylic frame. The "CommonBackgroundColor" and
        /// "AcrylicFrameBlur" resources must already be in the application's resources when the
        /// page is built.
        /// </summary>
        private static MaterialFrame CreateFormFrame(View content) {
            return new MaterialFrame {
                VerticalOptions = PlatformValue(LayoutOptions.Start, LayoutOptions.Start, LayoutOptions.Fill),
                Margin = new Thickness(40, 0, 40, 0),
                AcrylicGlowColor = (Color)Application.Current.Resources["CommonBackgroundColor"],
                Style = (Style)Application.Current.Resources["AcrylicFrameBlur"],
                HasShadow = true,
                Padding = new Thickness(5),
                Content = content
            };
        }

        private static StackLayout CreateFormStack() {
            return new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = PlatformValue(0.0, 10.0, 6.0),
                Padding = PlatformValue(new Thickness(0), new Thickness(5), new Thickness(0))
            };
        }

        private static BorderlessEntry CreateEntry(string placeholder, Thickness margin, bool isPassword) {
            var entry = new BorderlessEntry {
                Placeholder = placeholder,
                Margin = margin,
                IsPassword = isPassword,
                TextColor = Color.White,
                PlaceholderColor = Color.White,
                BackgroundColor = Color.Transparent
            };
            // The font size is set after construction because the named size is resolved against
            // the entry itself.
            entry.FontSize = Device.GetNamedSize(NamedSize.Default, entry);
            return entry;
        }

        /// <summary>
        /// On Android the underline's top margin is -15, which pulls it up against the entry above.
        /// Other platforms keep the spacing as it is.
        /// </summary>
        private static BoxView CreateEntryUnderline() {
            return new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.White,
                Margin = PlatformValue(new Thickness(40, -15, 40, 0), new Thickness(40, 0, 40, 0), new Thickness(0))
            };
        }

        private static Label CreateWarningLabel() {
            var label = new Label {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 0, 10, 5),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            label.FontSize = Device.GetNamedSize(NamedSize.Small, label);
            return label;
        }

        private static Label CreateQuestionLabel(string text) {
            var label = new Label {
                Text = text,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            label.FontSize = Device.GetNamedSize(NamedSize.Medium, label);
            return label;
        }

        /// <summary>
        /// The tap recognizer sits on the whole header stack, so a tap on the question, its rule or
        /// its warning all invoke the same handler.
        /// </summary>
        private static StackLayout CreateQuestionHeader(Label question, Label warning, EventHandler tapped) {
            var headerMargin = new Thickness(40, 20, 40, 10);
            var header = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformValue(headerMargin, headerMargin, new Thickness(0)),
                Spacing = 0,
                Padding = new Thickness(0)
            };
            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += tapped;
            header.GestureRecognizers.Add(tapRecognizer);

            header.Children.Add(question);
            header.Children.Add(new BoxView {
                HeightRequest = 0.5,
                BackgroundColor = Color.White,
                Margin = PlatformValue(new Thickness(0, -2, 0, 0), new Thickness(0), new Thickness(0)),
                HorizontalOptions = LayoutOptions.Fill
            });
            // The warning goes below the thin rule, so its message appears under the question
            // text.
            header.Children.Add(warning);
            return header;
        }
    }
}
