/*
 * Shows one picture in a popup, downloaded from the URL given to the constructor, and closes it on
 * a background tap or through ClosePicTapped.
 */
using System;
using System.Net;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPagePic : PopupPage
    {
        public ImageSource PicSource;
        public String PicSourceURL;

        public PopUpPagePic(String PicSourceURLSent)
        {
            InitializeComponent();
            this.CloseWhenBackgroundIsClicked = true;
            // With a null or empty URL, no source is set on OtherPic.
            if(PicSourceURLSent != null && PicSourceURLSent != String.Empty)
            {
                PicSourceURL = PicSourceURLSent;
                OtherPic.Source = ImageSource.FromStream(() =>
                {
                    // Runs when the image asks for its stream and loads the whole download into
                    // memory first.
                    return new System.IO.MemoryStream(new WebClient().DownloadData(PicSourceURL));
                });
            }
        }

        async void ClosePicTapped(object sender, EventArgs e)
        {
            try
            {
                // Any failure while popping is caught and ignored.
                await Navigation.PopPopupAsync();
            }
            catch { }
        }
    }
}
