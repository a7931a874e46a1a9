/*
 * Connects the constructor to two MessagingCenter messages. "PopUpFriendsInt" stores the picked
 * ids and friend dictionary in fields that InviteFriendsConfirm reads later. "PopUpData" stores
 * the selected city's value in updateaddress.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class OwnerDetailPagePostMatch : ContentPage
    {
        public OwnerDetailPagePostMatch()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<UpdateFriendsListInt>(this, "PopUpFriendsInt", (value) =>
            {
                keepid = value.keepidsent;
                FriendsId3 = value.FriendsId3sent;
                FriendDictComplete = value.FriendDictCompletesent;
            });

            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpData", (value) =>
            {
                updateaddress = value.Myvalue;
            });
        }
    }
}
