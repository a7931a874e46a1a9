/*
 * Code-behind for a registration page where the user picks a profile picture and up to four more
 * photos from the device gallery, with links to login, terms of use, privacy policy and EULA. The
 * constructor adapts the layout to larger screens, tidies two stored interest strings and shows a
 * default profile picture from a configured URL. Each gallery tap handler gets photo permission,
 * caching the result in photostatus so later taps can skip the request. It then opens the picker,
 * shows the chosen image in its slot, records the slot index in gallery_pic_nb and calls
 * PicGallery_clickedNext. Taps on later slots go to the first empty earlier slot, so the four
 * extra photos fill in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Microsoft.Azure.CognitiveServices.ContentModerator;
using Microsoft.Azure.CognitiveServices.ContentModerator.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Sharpnado.MaterialFrame;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUp3 : ContentPage
    {
        public byte[] imageaarray;
        /// <summary>
        /// Picked file for the profile slot; photo1 to photo4 hold the four extra slots, and each
        /// image source factory below reads these fields when it loads.
        /// </summary>
        public MediaFile photo;
        public MediaFile photo1;
        public MediaFile photo2;
        public MediaFile photo3;
        public MediaFile photo4;
        public Stream stream;
        /// <summary>
        /// Shared by every slot: whichever image control's Success handler fires last leaves its
        /// original pixel size in these two fields.
        /// </summary>
        public double originalHeight;
        public double originalWidth;
        /// <summary>
        /// Index of the slot just picked: 0 for the profile picture, 1 to 4 for the extra photos.
        /// </summary>
        public int gallery_pic_nb;
        public int profilepicdone;
        public int otherpic1done;
        public int otherpic2done;
        public int otherpic3done;
        public int otherpic4done;
        /// <summary>
        /// Starts at the enum's default value, which is not Granted, so the first pick on this page
        /// always goes through a permission request.
        /// </summary>
        public PermissionStatus photostatus;
        
        public SignUp3()
        {
            InitializeComponent();
            // Hides the back arrow, so this page is left only through its own actions, such as the
            // login link.
            NavigationPage.SetHasBackButton(this, false);

            // Centres the grid on tablet, TV and desktop idioms; on phones it keeps the layout
            // given in XAML.
            if(Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.TV || Device.Idiom == TargetIdiom.Desktop)
            {
                GridSignUp.HorizontalOptions = LayoutOptions.Center;
            }         

            // Reads the stored setting, or an empty string if the key is absent, then strips
            // double quotes and trims; for example "\"Drama\",\"Comedy\" " becomes Drama,Comedy.
            var MoviesjsonResult = CrossSettings.Current.GetValueOrDefault("Movies", string.Empty);
            var filteredMovies = MoviesjsonResult.Replace("\"", string.Empty);
            var MoviesListofInterests = filteredMovies.Trim();
            MoviesListofInterests = MoviesListofInterests.Replace("\"", string.Empty);            
            MoviesListofInterests = MoviesListofInterests.Trim();            

            // Same clean-up as for Movies, applied to the stored TV setting.
            var TVjsonResult = CrossSettings.Current.GetValueOrDefault("TV", string.Empty);
            var filteredTV = TVjsonResult.Replace("\"", string.Empty);
            var TVListofInterests = filteredTV.Trim();
            TVListofInterests = TVListofInterests.Replace("\"", "");
            TVListofInterests = TVListofInterests.Trim();

            var PicURL = AppSettings.DefaultProfilePicURL;
            // The factory runs when the image loads, not at construction, so the default picture
            // is downloaded then and its bytes are wrapped in a MemoryStream for the control.
            ProfilePic.Source = ImageSource.FromStream(() =>
            {
                var bytes = new System.Net.WebClient().DownloadData(PicURL);
                return new System.IO.MemoryStream(bytes);
            });

            // All slot counters start at zero for a fresh page.
            gallery_pic_nb = 0;
            profilepicdone = 0;
            otherpic1done = 0;            
            otherpic2done = 0;            
            otherpic3done = 0;            
            otherpic4done = 0;            
        }

        private async void TapLogin(object sender, EventArgs e)
        {            
            // Closes this modal before opening the login page so login is not stacked on top of
            // registration; the NavigationPage wrapper gives the login page its own navigation
            // stack.
            await Navigation.PopModalAsync();
            await Navigation.PushModalAsync(new NavigationPage(new LoginPage()));            
        }       

        private async void TermsOfUseTapped(object sender, EventArgs e)
        {
            // SystemPreferred opens the page in the platform's in-app browser where one is
            // available, otherwise in the system browser.
            await Browser.OpenAsync(AppSettings.TOS_URL, BrowserLaunchMode.SystemPreferred);
        }

        private async void PrivacyPolicyTapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync(AppSettings.PrivacyPolicy_URL, BrowserLaunchMode.SystemPreferred);
        }

        private async void EULATapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync(AppSettings.EULA_URL, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// Fills the profile slot (index 0). If permission is already granted it picks at once;
        /// otherwise it requests permission first and stores the answer in photostatus.
        /// </summary>
        private async void GalleryClicked_ProfilePic(Object sender, EventArgs e)
        {
            // Permission is tested by the enum's name, so only the exact Granted value passes.
            if (photostatus.ToString() == "Granted")
            {
                // Medium asks the plugin for a downscaled copy of the picked photo rather than the
                // full-size original.
                photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });               
                
                // The picker returns null when nothing is chosen, such as on cancel; the slot and
                // its index then stay as they were.
                if (photo == null)
                    return;
                                
                // The index is set before PicGallery_clickedNext is called, so it names the slot
                // just filled when that method runs.
                gallery_pic_nb = 0;           
                // The factory reads the photo field each time the image loads and opens a new
                // stream from the picked file.
                ProfilePic.Source = ImageSource.FromStream(() => { return photo.GetStream(); });
                
                // A handler is attached on every successful pick, so repeated picks for this slot
                // add further handlers, each writing the same shared size fields.
                ProfilePic.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                PicGallery_clickedNext();
            }
            else
            {
                // status starts as Denied, so the branch below is the one taken and the user is
                // asked for photo access.
                var status = PermissionStatus.Denied;                

                if (status.ToString() == "Denied")
                {
                    status = await Permissions.RequestAsync<Permissions.Photos>();
                    photostatus = status;

                    // Only a granted reply leads to the picker; any other reply shows the settings
                    // hint and leaves the slot unchanged.
                    if (photostatus.ToString() == "Granted")
                    {
                        photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium
                        });

                        if (photo == null)
                            return;
                                           
                        gallery_pic_nb = 0;
                        ProfilePic.Source = ImageSource.FromStream(() => { return photo.GetStream(); });
                        
                        ProfilePic.Success += (senderpic, epic) =>
                        {
                            originalHeight = epic.ImageInformation.OriginalHeight;
                            originalWidth = epic.ImageInformation.OriginalWidth;
                        };

                        PicGallery_clickedNext();                        
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Please allow access to your gallery in your phone settings", "Go back");
                    }
                }
                else
                {
                    status = await Permissions.RequestAsync<Permissions.Photos>();
                    photostatus = status;

                    if (photostatus.ToString() == "Granted")
                    {
                        photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium
                        });

                        if (photo == null)
                            return;
                        
                        gallery_pic_nb = 0;
                        ProfilePic.Source = ImageSource.FromStream(() => { return photo.GetStream(); });

                        ProfilePic.Success += (senderpic, epic) =>
                        {
                            originalHeight = epic.ImageInformation.OriginalHeight;
                            originalWidth = epic.ImageInformation.OriginalWidth;
                        };

                        PicGallery_clickedNext();                        
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Please allow access to your gallery in your phone settings", "Go back");
                    }
                }
            }            
        }

        /// <summary>
        /// Fills extra slot 1. Unlike the profile handler, a missing permission is requested
        /// directly and the reply stored in photostatus. Later slots call this method when slot 1
        /// is still empty.
        /// </summary>
        private async void GalleryClicked_Pic1(Object sender, EventArgs e)
        {            
            if (photostatus.ToString() == "Granted")
            {
                photo1 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (photo1 == null)
                    return;
                
                gallery_pic_nb = 1;
                OtherPic1.Source = ImageSource.FromStream(() => { return photo1.GetStream(); });                                

                OtherPic1.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                PicGallery_clickedNext();
            }
            else
            {
                // The reply is cached, so after a grant later taps on any slot go straight to the
                // picker; after a refusal the next tap asks again.
                photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                
                if (photostatus.ToString() == "Granted")
                {
                    photo1 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium
                    });

                    if (photo1 == null)
                        return;
                   
                    gallery_pic_nb = 1;
                    OtherPic1.Source = ImageSource.FromStream(() => { return photo1.GetStream(); });

                    OtherPic1.Success += (senderpic, epic) =>
                    {
                        originalHeight = epic.ImageInformation.OriginalHeight;
                        originalWidth = epic.ImageInformation.OriginalWidth;
                    };

                    PicGallery_clickedNext();                    
                }
                else
                {
                    await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                }
            }
        }

        /// <summary>
        /// Fills extra slot 2, but only once slot 1 has an image.
        /// </summary>
        private async void GalleryClicked_Pic2(Object sender, EventArgs e)
        {
            // An empty slot 1 sends the tap to slot 1 instead; being async void, that handler
            // can't be awaited, so the call starts it and this method returns at once.
            if(OtherPic1.Source == null)
            {
                GalleryClicked_Pic1(sender, e);
                return;
            }

            if (photostatus.ToString() == "Granted")
            {
                photo2 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (photo2 == null)
                    return;
                                
                // Index 2 marks the second extra photo for PicGallery_clickedNext.
                gallery_pic_nb = 2;                
                OtherPic2.Source = ImageSource.FromStream(() => { return photo2.GetStream(); });
                                
                OtherPic2.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                PicGallery_clickedNext();
            }
            else
            {
                photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                if (photostatus.ToString() == "Granted")
                {
                    photo2 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium
                    });

                    if (photo2 == null)
                        return;
                   
                    gallery_pic_nb = 2;                    
                    OtherPic2.Source = ImageSource.FromStream(() => { return photo2.GetStream(); });

                    OtherPic2.Success += (senderpic, epic) =>
                    {
                        originalHeight = epic.ImageInformation.OriginalHeight;
                        originalWidth = epic.ImageInformation.OriginalWidth;
                    };

                    PicGallery_clickedNext();
                }
                else
                {
                    await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                }
            }
        }

        /// <summary>
        /// Fills extra slot 3 after checking slots 1 and 2 in order, so a tap here on an empty grid
        /// fills slot 1 first.
        /// </summary>
        private async void GalleryClicked_Pic3(Object sender, EventArgs e)
        {
            if (OtherPic1.Source == null)
            {
                GalleryClicked_Pic1(sender, e);
                return;
            }

            // Reached only when slot 1 has an image; an empty slot 2 is filled next.
            if (OtherPic2.Source == null)
            {
                GalleryClicked_Pic2(sender, e);
                return;
            }

            if (photostatus.ToString() == "Granted")
            {
                photo3 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (photo3 == null)
                    return;
                                
                // Index 3 marks the third extra photo; the permission and picking steps match the
                // other slots.
                gallery_pic_nb = 3;                
                OtherPic3.Source = ImageSource.FromStream(() => { return photo3.GetStream(); });                
                
                OtherPic3.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                PicGallery_clickedNext();
            }
            else
            {
                photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                if (photostatus.ToString() == "Granted")
                {
                    photo3 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium
                    });

                    if (photo3 == null)
                        return;
                
                    gallery_pic_nb = 3;                    
                    OtherPic3.Source = ImageSource.FromStream(() => { return photo3.GetStream(); });

                    OtherPic3.Success += (senderpic, epic) =>
                    {
                        originalHeight = epic.ImageInformation.OriginalHeight;
                        originalWidth = epic.ImageInformation.OriginalWidth;
                    };

                    PicGallery_clickedNext();
                }
                else
                {
                    await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                }
            }
        }

        /// <summary>
        /// Fills extra slot 4. Slots 1 to 3 are checked in order and the first empty one takes the
        /// tap, so a photo lands here only when all three are filled.
        /// </summary>
        private async void GalleryClicked_Pic4(Object sender, EventArgs e)
        {
            if (OtherPic1.Source == null)
            {
                GalleryClicked_Pic1(sender, e);
                return;
            }

            if (OtherPic2.Source == null)
            {
                GalleryClicked_Pic2(sender, e);
                return;
            }

            // Last gap check: slots 1 and 2 are filled here, so only an empty slot 3 can still
            // take the tap.
            if (OtherPic3.Source == null)
            {
                GalleryClicked_Pic3(sender, e);
                return;
            }

            if (photostatus.ToString() == "Granted")
            {
                photo4 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (photo4 == null)
                    return;
                
                // Index 4 marks the last extra photo before PicGallery_clickedNext runs.
                gallery_pic_nb = 4;              
                OtherPic4.Source = ImageSource.FromStream(() => { return photo4.GetStream(); });   
                
                OtherPic4.Success += (senderpic, epic) =>
                {
                    originalHeight = epic.ImageInformation.OriginalHeight;
                    originalWidth = epic.ImageInformation.OriginalWidth;
                };

                PicGallery_clickedNext();
            }
            else
            {
                // Same request as in the other slots; the cached reply also governs later taps on
                // the profile and the other extra slots.
                photostatus = await Permissions.RequestAsync<Permissions.Photos>();
                if (photostatus.ToString() == "Granted")
                {
                    photo4 = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium
                    });

                    if (photo4 == null)
                        return;
                   
                    gallery_pic_nb = 4;                    
                    OtherPic4.Source = ImageSource.FromStream(() => { return photo4.GetStream(); }); 

                    OtherPic4.Success += (senderpic, epic) =>
                    {
                        originalHeight = epic.ImageInformation.OriginalHeight;
                        originalWidth = epic.ImageInformation.OriginalWidth;
                    };

                    PicGallery_clickedNext();
                }
                else
                {
                    // A refusal leaves photo4 and OtherPic4 unchanged; the next tap on this slot
                    // asks for permission again.
                    await DisplayAlert("Oops!", "Please allow access to your gallery", "Go back");
                }
            }
        }
    }
}
