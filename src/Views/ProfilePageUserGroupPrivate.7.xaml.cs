/*
 * Builds this page's visual tree from its XAML at run time and then fills the page's element
 * fields by name, so later code can reach the toolbar item, profile images, labels, photo frames
 * and carousel. The five predicates each compare a friends-list entry's Friendid with the page's
 * friendid field. They read that field each time they run, so any entry test follows its current
 * value.
 */
using System.Net.Http;
using FFImageLoading.Forms;
using FenleRen.Models;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ProfilePageUserGroupPrivate : ContentPage
    {
        /// <summary>
        /// Loads the XAML and then wires each named element to its field; call it before any code
        /// touches those fields, or they stay unset.
        /// </summary>
        private void __InitComponentRuntime() {
            // This must come first: the x:Name entries only exist in the page's name scope once
            // the XAML is loaded, so the lookups below depend on it.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::FenleRen.Views.ProfilePageUserGroupPrivate));
            // FindByName returns null when no element has the given name, so a name that differs
            // from the XAML leaves its field null rather than failing here.
            Block_Report_Item = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ToolbarItem>(this, "Block_Report_Item");
            RowProfilePic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "RowProfilePic");
            ProfilePic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "ProfilePic");
            StackRemoveAddFriend = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackRemoveAddFriend");
            // The add/remove-friend and flag controls are font glyph image sources, kept apart
            // from their labels so icon and text can each be changed.
            RemoveAddFriendButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.FontImageSource>(this, "RemoveAddFriendButton");
            RemoveAddFriendLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "RemoveAddFriendLabel");
            StackRemoveUser = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackRemoveUser");
            LabelRemoveUser = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelRemoveUser");
            StackFlagUser = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "StackFlagUser");
            FlagUserButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.FontImageSource>(this, "FlagUserButton");
            FlagUserLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "FlagUserLabel");
            GridProfilePic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "GridProfilePic");
            LabelFriendName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelFriendName");
            LabelFriendCityState = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelFriendCityState");
            LabelFriendAge = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelFriendAge");
            LabelFriendGender = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelFriendGender");
            LabelFriendDescription = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "LabelFriendDescription");
            // Each extra photo has a frame field as well as an image field, so a maintainer can
            // reach the framed container separately from the image inside it.
            OtherPic1Frame = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Sharpnado.MaterialFrame.MaterialFrame>(this, "OtherPic1Frame");
            OtherPic1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "OtherPic1");
            OtherPic2Frame = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Sharpnado.MaterialFrame.MaterialFrame>(this, "OtherPic2Frame");
            OtherPic2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "OtherPic2");
            OtherPic3Frame = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Sharpnado.MaterialFrame.MaterialFrame>(this, "OtherPic3Frame");
            OtherPic3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "OtherPic3");
            OtherPic4Frame = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Sharpnado.MaterialFrame.MaterialFrame>(this, "OtherPic4Frame");
            OtherPic4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>(this, "OtherPic4");
            // CVPref is the last lookup; any new named element in the XAML needs its own line here
            // to be reachable from code.
            CVPref = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CarouselView>(this, "CVPref");
        }

        /// <summary>
        /// Matches an entry whose Friendid equals the page's current friendid; the other four
        /// predicates give the same result for the same entry.
        /// </summary>
        bool MatchesFriendId1(CollectionFriendsList u) => u.Friendid == friendid;
        bool MatchesFriendId2(CollectionFriendsList u) => u.Friendid == friendid;
        bool MatchesFriendId3(CollectionFriendsList u) => u.Friendid == friendid;
        bool MatchesFriendId4(CollectionFriendsList u) => u.Friendid == friendid;
        bool MatchesFriendId5(CollectionFriendsList u) => u.Friendid == friendid;
    }
}
