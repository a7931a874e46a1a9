/*
 * Shows a friend's profile as the first tab and, once a friendship id is known, adds a second tab
 * with a private chat for that friendship's room. Shell navigation supplies the friend's picture,
 * id and friendship id through ApplyQueryAttributes, which passes them to the embedded
 * ProfilePage. An "AddChatPage" message can set the friendship id later and re-runs OnAppearing to
 * add the chat tab, and a "RemoveChatPage" message removes it again.
 */
using FenleRen.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using FenleRen.Models;
using System.IO;
using MagicGradients;
using Xamarin.Forms.PancakeView;
using Xamarin.CommunityToolkit.UI.Views;
using Sharpnado.MaterialFrame;
using ImageCircle.Forms.Plugin.Abstractions;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePageFriendTab : TabbedPage, IQueryAttributable, INotifyPropertyChanged
	{
		public ObservableCollection<FriendPref> _friendPref { get; set; } = new ObservableCollection<FriendPref>();
        
        public Guid friendshipid;
        public Guid friendid;
        
        public Guid userId = Guid.Empty;
        public ImageSource ProfilePicSource;

        public string friendpic;
		public string FriendPic
		{
			get { return friendpic; }
			set 
			{

				try
				{
					// If the value is null, ToString throws, the exception is ignored and the
					// field keeps its old value; the same holds for the two Guid setters below
					// when the text is not a valid GUID.
					friendpic = Uri.UnescapeDataString(value.ToString());
				}
				catch (Exception e)
				{

				}
				
			}
		}

		public Guid FriendId
		{
			get { return friendid; }
			set
			{

				try
				{
					friendid = Guid.Parse(Uri.UnescapeDataString(value.ToString()));

				}
				catch (Exception e)
				{
				}

			}
		}

		public Guid FriendshipId
		{
			get { return friendshipid; }
			set
			{

				try
				{
					friendshipid = Guid.Parse(Uri.UnescapeDataString(value.ToString()));

				}
				catch (Exception e)
				{
				}

			}
		}

        public ProfilePageFriendTab()
		{
            InitializeComponent();

            try
            {
                // With no stored id, Parse receives an empty string and throws, so the catch
                // leaves userId as Guid.Empty.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }
            ProfilePage.BindingContext = App._friendprofileviewModel;
            MessagingCenter.Subscribe<string>(this, "AddChatPage", (value) => {
				try
				{
					Guid.Parse(value);
					// An empty GUID is ignored, so a blank id never starts a chat.
					if (Guid.Parse(value) != Guid.Empty)
					{
						friendshipid = Guid.Parse(value);
						// OnAppearing is called directly so the chat-tab check runs again with the
						// new friendship id.
						this.OnAppearing();
					}
				
				}
				catch
				{
				}
                
            });
			//SUBSCRIBE PER RIMUOVERE LA PAGINA DELLA CHAT QUANDO ESCO
			MessagingCenter.Subscribe<string>(this, "RemoveChatPage", (value) => {
				// Two children means profile plus chat, so only the chat tab is removed and the
				// profile tab stays.
				if (this.Children.Count == 2)
				{
					this.Children.Remove(this.Children.Last());
				}
			});
		}

		protected override void OnAppearing()
		{
			//1) Prelevo il nome dalla memoria, per passarlo al chatviewmodel.
			//2) creazione della nuova pagina:
			//	La creo:
			//4) Assegno: nome, Id, e comando per aggiornare le proprietà.
			//Aggiungo la pagina 
			var user_firstname = Preferences.Get("user_FirstName", string.Empty);
            
            // Fewer than two children means no chat tab exists yet, which keeps it to one; without
            // a friendship id there is no room to join.
            if (this.Children.Count < 2 && friendshipid != Guid.Empty)
            {


                PrivateChatPage chatpage = new PrivateChatPage();
                chatpage.Title = "Chat";
                chatpage.IconImageSource = new FontImageSource()
                {
                    FontFamily = "FontAwesome5Brands",
                    Glyph = "\uf3e8",
                    Size = 15
                };

                

                chatpage.ChatVm.UserId = userId;
                chatpage.ChatVm.UserName = user_firstname;
                if (!string.IsNullOrEmpty(Preferences.Get("user_PicURL", string.Empty)))
                {
                    chatpage.ChatVm.UserPic = Preferences.Get("user_PicURL", string.Empty);
                }
                else
                {
                    chatpage.ChatVm.UserPic = AppSettings.DefaultProfilePicURL;
                }
                chatpage.ChatVm.TypeChat = "FriendChatRoom";
                chatpage.ChatVm.ChatRoomId = friendshipid;
                // The view model's properties are pushed first, then it connects, then it loads
                // earlier messages.
                chatpage.ChatVm.UpdateChatServiceProperties();
                chatpage.ChatVm.OnConnectedAsyncCommand.Execute(null);
                chatpage.ChatVm.GetPreviousMessagesCommand.Execute(null);
                this.Children.Add(chatpage);
            }
		}
		public void ApplyQueryAttributes(IDictionary<string, string> query)
		{
			// Each key must be present and the two ids must parse; otherwise an exception is
			// thrown, since nothing here catches it.
			friendpic = System.Web.HttpUtility.UrlDecode(query["friendpic"]);
			friendid = Guid.Parse(System.Web.HttpUtility.UrlDecode(query["friendid"]));
			friendshipid = Guid.Parse(System.Web.HttpUtility.UrlDecode(query["friendshipid"]));
            ProfilePage.friendpic = friendpic;
            // The picture is downloaded only when the image source asks for its stream.
            ProfilePage.ProfilePicSource = ImageSource.FromStream(() => {
                var client = new WebClient();
                return new MemoryStream(client.DownloadData(friendpic));
            });
			this.ProfilePage.friendid = friendid;
            this.ProfilePage.friendshipid = friendshipid;
		}

		protected override void OnDisappearing()
		{
			// The page takes itself off the navigation stack whenever it disappears.
			Navigation.RemovePage(this);
		}
	}
}
