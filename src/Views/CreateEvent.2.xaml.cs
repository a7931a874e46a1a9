/*
 * Code-behind for the event creation form. The constructor removes the BrowseToEvent and
 * SelectedGender settings and the friend dictionaries. It also wires the description editor to
 * collapse the header, and subscribes to city and event type messages that fill the entries.
 * Choosing a header picture starts in PicGallery_clicked, which checks photo permission and picks
 * a small image. PicGallery_clickedNext then exports the displayed image as a JPEG, sends it to
 * ContentModerator, and either keeps the picture or resets it. The Confirm and Cancel helpers
 * switch which picture buttons show. The remaining handlers open popups, pickers or the friend
 * invitation page.
 */
using FFImageLoading.Forms;
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.Services;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Permissions = Xamarin.Essentials.Permissions;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateEvent : ContentPage
    {
        public string EventTypeFired;
        public string EventDateFired;
        public string EventTimeFired;
        ObservableCollection<CityPrediction> AddressCollection = new ObservableCollection<CityPrediction>();

        ObservableCollection<FriendInfoClass> ListFriends = new ObservableCollection<FriendInfoClass>();
        public string EventGender;

        public int groupchecked;
        public string event_picURL;
        public int private_event_startprice;
        public int public_event_startprice;
        public Stream stream;
        public Guid userId;
        public MediaFile photo;
        /// <summary>
        /// Set by the EventHeadPic Success handler to the loaded picture's size;
        /// PicGallery_clickedNext reads these values to choose the JPEG export size.
        /// </summary>
        public double originalHeight;
        public double originalWidth;
        /// <summary>
        /// Holds the result of the last photo permission request; PicGallery_clicked asks again
        /// whenever its text is not "Granted".
        /// </summary>
        public PermissionStatus photostatus;

        public CreateEvent()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);
            EventTitle.Placeholder = "Event Name";
            DatePicker.MinimumDate = System.DateTime.Today;
            stream = null;

            // These settings and Application.Current.Properties entries are removed each time the
            // page is built, so values stored earlier don't carry into this form.
            if (Plugin.Settings.CrossSettings.Current.Contains("BrowseToEvent"))
            {
                Plugin.Settings.CrossSettings.Current.Remove("BrowseToEvent");
            }

            if (Plugin.Settings.CrossSettings.Current.Contains("SelectedGender"))
            {
                Plugin.Settings.CrossSettings.Current.Remove("SelectedGender");
            }

            if (Application.Current.Properties.ContainsKey("FriendDict"))
            {
                Application.Current.Properties.Remove("FriendDict");
            }

            if (Application.Current.Properties.ContainsKey("FriendListDict"))
            {
                Application.Current.Properties.Remove("FriendListDict");
            }
        
            // While the description has focus, the picture rows and header are collapsed; losing
            // focus restores them through SetLayoutPosition(false).
            Description.Focused += (s, e) => { SetLayoutPosition(true); };

            Description.Unfocused += (s, e) => { SetLayoutPosition(false); };

            // On tablet, desktop and TV the scroll grid and buttons are centered; on a phone they
            // keep their XAML layout.
            if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet || Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Desktop || Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.TV)
            {
                ScrollViewGrid.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                StackButtons.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
            }

            // The page subscribes as itself. A SelectedCity sent as "PopUpData" fills the city
            // entry, and a string sent as "EventType" fills EntType in the small font.
            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpData", (value) => {
                string MyvalueString = value.Myvalue;
                EntCitySearch.Text = MyvalueString;
            });

            MessagingCenter.Subscribe<string>(this, "EventType", (value) => {
                string MyvalueString = value;
                EntType.Text = MyvalueString;
                EntType.FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Small, typeof(Label));
            });
            
            // Both pickers list the whole numbers 2 through 10.
            MinSizePicker.ItemsSource = new List<int> { 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            
            MaxSizePicker.ItemsSource = new List<int> { 2, 3, 4, 5, 6, 7, 8, 9, 10 };

            // The friends strip starts hidden, disabled and with zero height.
            ScrollFriends.IsEnabled = false;
            ScrollFriends.IsVisible = false;
            ScrollFriends.HeightRequest = 0;

            btnChangePic.BackgroundColor = Color.Transparent;
            btnChangePic.BorderColor = Color.White;
        }

        /// <summary>
        /// Runs on every appearance, including a return from the invite page that InviteFriends
        /// pushes, and waits for the user to dismiss the warning.
        /// </summary>
        protected async override void OnAppearing()
        {
            await DisplayAlert("Warning", "For your safety, do not share your private address on this app and with other users","Go back");
        }

        /// <summary>
        /// true collapses RowPic1, RowPic2 and Header to zero height; false restores them to 50
        /// units, one star and 300.
        /// </summary>
        private void SetLayoutPosition(bool onFocus)
        {
            if(onFocus == true)
            {
                RowPic1.Height = new GridLength(0);
                RowPic2.Height = new GridLength(0);
                Header.HeightRequest = 0;
            }
            else
            {
                RowPic1.Height = new GridLength(50);
                RowPic2.Height = new GridLength(1, GridUnitType.Star);
                Header.HeightRequest = 300;
            }
        }

        /// <summary>
        /// Both branches run the same pick flow; the second first requests the Photos permission
        /// and shows an alert if it is refused. A null photo means nothing was picked, and the page
        /// is left unchanged.
        /// </summary>
        private async void PicGallery_clicked(object sender, EventArgs e)
        {
            if(photostatus.ToString() == "Granted")
            {
                photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small });
                

                if (photo == null)
                {
                    return;
                }
                else
                {
                    // This local stream, not the stream field, feeds the preview.
                    var stream = photo.GetStream();
                    EventHeadPic.Source = ImageSource.FromStream(() => stream);
                    EventHeadPic.Success += (senderpic, epic) => 
                    { 
                        originalHeight = epic.ImageInformation.OriginalHeight; 
                        originalWidth = epic.ImageInformation.OriginalWidth; 
                    };

                    // PicGallery_clickedNext is async void and is not awaited, so the button
                    // states below are set at once. ConfirmPic_clickedVoid or
                    // CancelPic_clickedVoid later overwrite them when moderation ends.
                    PicGallery_clickedNext();

                    btnChangePic.IsVisible = false;
                    btnChangePic.IsEnabled = false;
                    btnConfirmPic.IsEnabled = true;
                    btnConfirmPic.IsVisible = true;
                    btnConfirmPic.BorderColor = Color.White;
                    btnConfirmPic.BackgroundColor = Color.Transparent;
                    btnCancelPic.IsEnabled = true;
                    btnCancelPic.IsVisible = true;
                    btnCancelPic.BorderColor = Color.White;
                    btnCancelPic.BackgroundColor = Color.Transparent;
                }
            }
            else
            {
                photostatus = await Permissions.RequestAsync<Permissions.Photos>();

                if (photostatus.ToString() == "Granted")
                {
                    photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small });

                    if (photo == null)
                    {
                        return;
                    }
                    else
                    {
                        var stream = photo.GetStream();
                        EventHeadPic.Source = ImageSource.FromStream(() => stream);
                        EventHeadPic.Success += (senderpic, epic) =>
                        {
                            originalHeight = epic.ImageInformation.OriginalHeight;
                            originalWidth = epic.ImageInformation.OriginalWidth;
                        };

                        PicGallery_clickedNext();

                        btnChangePic.IsVisible = false;
                        btnChangePic.IsEnabled = false;
                        btnConfirmPic.IsEnabled = true;
                        btnConfirmPic.IsVisible = true;
                        btnConfirmPic.BorderColor = Color.White;
                        btnConfirmPic.BackgroundColor = Color.Transparent;
                        btnCancelPic.IsEnabled = true;
                        btnCancelPic.IsVisible = true;
                        btnCancelPic.BorderColor = Color.White;
                        btnCancelPic.BackgroundColor = Color.Transparent;
                    }
                }
                else
                {
                    await DisplayAlert("Oops!", "Please allow access to your gallery in your phone settings", "Go back");
                }
            }
        }

        /// <summary>
        /// Shows a loading popup, exports the picture as it is displayed, and sends it to
        /// ContentModerator.ModerateImages. Each outcome closes the popup, and a PopPopupAsync
        /// failure is swallowed so the picture state still gets updated.
        /// </summary>
        private async void PicGallery_clickedNext()
        {
            await Navigation.PushPopupAsync(new LoadingSignUp("Image loading..."));

            var imageheight = 200;
            var imagewidth = 200;
            // A picture smaller than 200 on either side is scaled so its smaller side reaches 200,
            // keeping the aspect ratio. For 150×300 the factors are 1.33 and 0.67, the larger one
            // wins, and the export is 200×400. Otherwise 200×200 is requested.
            if (originalWidth < 200 || originalHeight < 200)
            {
                double xconvert = 200 / originalWidth;
                double yconvert = 200 / originalHeight;
                var maxconvert = Math.Max(xconvert, yconvert);

                imagewidth = (int)(originalWidth * maxconvert);
                imageheight = (int)(originalHeight * maxconvert);
            }

            // The JPEG bytes are turned into dash-separated hex and each pair is parsed back, so
            // array holds the same bytes in the same order.
            var hex = System.BitConverter.ToString(await EventHeadPic.GetImageAsJpgAsync(quality: 90, desiredWidth: imagewidth, desiredHeight: imageheight));
            var split = hex.Split('-');
            byte[] array = new byte[split.Length];

            for (int i = 0; i < split.Length; i++)
            {
                array[i] = Convert.ToByte(split[i], 16);
            }

            var apiresult = await ContentModerator.ModerateImages(new MemoryStream(array));

            if (apiresult != null)
            {
                if (apiresult.ImageModeration != null) 
                {
                    // A picture is accepted only when both scores are below 0.8. Adult 0.3 with
                    // racy 0.79 passes, while racy 0.8 alone rejects it.
                    if ((apiresult.ImageModeration.AdultClassificationScore < 0.8) && (apiresult.ImageModeration.RacyClassificationScore < 0.8))
                    {
                        // A new stream is taken from the picked file, so the preview shows the
                        // picked picture rather than the JPEG export.
                        EventHeadPic.Source = ImageSource.FromStream(() => photo.GetStream());
                        ConfirmPic_clickedVoid();
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch { }
                        // On rejection, CancelPic_clickedVoid clears photo, and the user must pick
                        // again.
                        EventHeadPic.Source = ImageSource.FromFile("Space_background_light.jpg");
                        CancelPic_clickedVoid();
                        await DisplayAlert("Oops!", "This picture does not fit our terms of use. Please select another one", "Go back");
                        return;
                    }
                }
                else
                {
                    // A missing evaluation and a missing result are both reported as a failure on
                    // the server side and reset the picture the same way.
                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch { }
                    EventHeadPic.Source = ImageSource.FromFile("Space_background_light.jpg");
                    CancelPic_clickedVoid();
                    await DisplayAlert("Oops!", "Something went wrong on our end!", "Go back");
                    return;
                }
            }
            else
            {
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch { }
                EventHeadPic.Source = ImageSource.FromFile("Space_background_light.jpg");
                CancelPic_clickedVoid();
                await DisplayAlert("Oops!", "Something went wrong on our end!", "Go back");
            }
        }

        /// <summary>
        /// Returns the buttons to the idle picture state: the change button shows, and confirm and
        /// cancel are hidden. Both photo and the displayed image are kept.
        /// </summary>
        private void ConfirmPic_clickedVoid()
        {
            btnChangePic.IsVisible = true;
            btnChangePic.IsEnabled = true;
            btnChangePic.BackgroundColor = Color.Transparent;
            btnChangePic.BorderColor = Color.White;
            btnConfirmPic.IsEnabled = false;
            btnConfirmPic.IsVisible = false;
            btnCancelPic.IsEnabled = false;
            btnCancelPic.IsVisible = false;
        }

        /// <summary>
        /// Sets the same button state as ConfirmPic_clickedVoid, but also drops photo and shows the
        /// image's error placeholder.
        /// </summary>
        private void CancelPic_clickedVoid()
        {
            photo = null;
            EventHeadPic.Source = EventHeadPic.ErrorPlaceholder;
            btnChangePic.IsVisible = true;
            btnChangePic.IsEnabled = true;
            btnChangePic.BackgroundColor = Color.Transparent;
            btnChangePic.BorderColor = Color.White;
            btnConfirmPic.IsEnabled = false;
            btnConfirmPic.IsVisible = false;
            btnCancelPic.IsEnabled = false;
            btnCancelPic.IsVisible = false;
        }

        /// <summary>
        /// Button handler with the same effect as ConfirmPic_clickedVoid.
        /// </summary>
        private void ConfirmPic_clicked(object sender, EventArgs e)
        {
            btnChangePic.IsVisible = true;
            btnChangePic.IsEnabled = true;
            btnChangePic.BackgroundColor = Color.Transparent;
            btnChangePic.BorderColor = Color.White;
            btnConfirmPic.IsEnabled = false;
            btnConfirmPic.IsVisible = false;
            btnCancelPic.IsEnabled = false;
            btnCancelPic.IsVisible = false;
        }

        /// <summary>
        /// Resets the displayed image and the buttons but, unlike CancelPic_clickedVoid, leaves
        /// photo set.
        /// </summary>
        private void CancelPic_clicked(object sender, EventArgs e)
        {
            EventHeadPic.Source = EventHeadPic.ErrorPlaceholder;
            btnChangePic.IsVisible = true;
            btnChangePic.IsEnabled = true;
            btnChangePic.BackgroundColor = Color.Transparent;
            btnChangePic.BorderColor = Color.White;
            btnConfirmPic.IsEnabled = false;
            btnConfirmPic.IsVisible = false;
            btnCancelPic.IsEnabled = false;
            btnCancelPic.IsVisible = false;
        }

        private async void ClickedType(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageEventType());
        }

        private void OnClickDate(object sender, EventArgs e)
        {
            // Marks that the date control was used; the flag is stored as the string "true", not
            // as a bool.
            EventDateFired = "true";
        }

        private void OnClickTime(object sender, EventArgs e)
        {
            EventTimeFired = "true";
        }

        private void OpenMinSizePicker(object sender, EventArgs eventArgs)
        {
            // Focusing the picker opens its selection.
            MinSizePicker.Focus();
        }

        private void OpenMaxSizePicker(object sender, EventArgs eventArgs)
        {
            MaxSizePicker.Focus();
        }

        private async void StartCitySearch(object sender, EventArgs eventArgs)
        {
            await Navigation.PushPopupAsync(new PopUpPageAddressSearch());
        }

        private async void ClickedGender(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new PopUpPageGender());
        }

        /// <summary>
        /// The invite page opens only for a signed-in user, and it is pushed on the navigation
        /// stack rather than as a popup.
        /// </summary>
        private async void InviteFriends(object sender, EventArgs e)
        {
            // The friend pictures list is emptied before the invite page opens.
            CvFriendsPic.ItemsSource = null;
            try
            {
                // A missing or malformed user_id makes Guid.Parse throw. The catch turns that into
                // Guid.Empty, which leads to the sign-up alert instead of the invite page.
                this.userId = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                this.userId = Guid.Empty;
            }

            if (this.userId != Guid.Empty)
            {
                var invitescreen = new PopUpPageFriendsList2();
                // ChangeInviteFriendsGlyph runs each time the invite page disappears.
                invitescreen.Disappearing += (sender2, e2) =>
                {
                    ChangeInviteFriendsGlyph();
                };
                await Navigation.PushAsync(invitescreen);
            }
            else
            {
                await DisplayAlert("Oops!", "You first need to sign up or login", "Go back");
            }
        }
    }
}
