/*
 * Sets up the signed-in user's own profile page. The constructor reads the stored user id, fills
 * the gender picker, listens for city choices and starts LoadProfile without awaiting it.
 * LoadProfile fills the shared profile view model and runs the cancel-edit handler. It then loads
 * up to four extra photos into the image slots and shows the delete buttons for slots 2 to 4 that
 * received a picture.
 */
using FFImageLoading.Forms;
using FenleRen.Models;
using FenleRen.Services;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public Guid userId;
        string PicURL;
        string originalPicture;
        string UserName;
        string UserUniqueID;
        string UserEmail;
        int UserAge;
        string UserGender;
        string UserPicURL;
        string UserTempPic;
        string user_Description;
        string CityState;
        bool ChangingPic;
        MediaFile photo;
        MediaFile photo1;
        MediaFile photo2;
        MediaFile photo3;
        MediaFile photo4;
        PermissionStatus photostatus;
        double originalHeight;
        double originalWidth;
        int gallery_pic_nb;
        int profilepicdone;
        int otherpic1done;
        int otherpic2done;
        int otherpic3done;
        int otherpic4done;

        public ProfilePage()
        {
            InitializeComponent();
            BindingContext = App._userprofileviewModel;

            // TryParse leaves userId as Guid.Empty when the preference is absent or malformed, and
            // LoadProfile then returns at once.
            Guid.TryParse(Preferences.Get("user_id", string.Empty), out userId);

            ChangeUserGender.ItemsSource = new List<String>()
            {
                "Gender neutral", "Non-binary", "Other", "Pangender", "Self-identified female",
                "Self-identified male"
            };

            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpCity", (value) =>
            {
                ChangeCityState.Text = value.Myvalue;
            });

            // As an async void call, this lets the constructor return before the profile and
            // photos have loaded.
            LoadProfile();
        }

        async void LoadProfile()
        {
            if (userId == Guid.Empty)
                return;

            await App._userprofileviewModel.LoadUserProfile();
            // Called directly with this page and EventArgs.Empty, after the view model has been
            // given the loaded profile.
            ClickedCancelEditProfile(this, EventArgs.Empty);

            try
            {
                var extraphotos = await UserBlobStorageService.GetSingleUserBlob(userId, "other");
                CachedImage[] otherPics = { OtherPic1, OtherPic2, OtherPic3, OtherPic4 };
                // Bounded by both lengths: three blobs fill OtherPic1 to OtherPic3 and leave
                // OtherPic4 alone, while six blobs fill only the four slots.
                for (int i = 0; i < extraphotos.Count && i < otherPics.Length; i++)
                {
                    // Copied to a local declared inside the loop, so each stream lambda, which
                    // runs later, captures its own URL rather than the shared i.
                    string url = extraphotos[i].ImageURL;
                    otherPics[i].Source = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(url)));
                }
                // Slot 1 has no delete button toggled here; slots 2 to 4 show theirs only when a
                // source was set.
                DeletePic2Button.IsVisible = OtherPic2.Source != null;
                DeletePic3Button.IsVisible = OtherPic3.Source != null;
                DeletePic4Button.IsVisible = OtherPic4.Source != null;
            }
            catch
            {
            }
        }
    }
}
