/*
 * Builds the page's element tree by parsing its XAML markup at run time, then finds each named
 * element in that tree and stores it in the field with the same name. This gives the rest of the
 * class direct access to the header, the leave and delete controls, the owner details, the member
 * list and the match controls. The lookups work only after the load, because names are registered
 * in the page's name scope while the markup is parsed.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateGroupMembersView : ContentPage
    {
        /// <summary>
        /// Loading and lookups happen in one pass. This must finish before any code reads these
        /// fields, or they stay null.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Parses the markup tied to this page type and registers every x:Name in this page's
            // name scope, which the lookups below read from.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PrivateGroupMembersView));
            // Each lookup searches that scope by the exact name string. A name absent from the
            // markup gives null, so renaming an element in XAML means changing the string here
            // too.
            EventPic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>((global::Xamarin.Forms.Element)this, "EventPic");
            PrivateEventTitle = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "PrivateEventTitle");
            StackLeaveGroup = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "StackLeaveGroup");
            LeaveGroupBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>((global::Xamarin.Forms.Element)this, "LeaveGroupBtn");
            LeaveGroupText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "LeaveGroupText");
            StackDeleteGroup = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "StackDeleteGroup");
            DeleteGroupBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>((global::Xamarin.Forms.Element)this, "DeleteGroupBtn");
            DeleteGroupText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "DeleteGroupText");
            // The type argument must match the element type used in the markup, here a third-party
            // frame and, below, a cached image.
            SharpnadoFrameOwnerPic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Sharpnado.MaterialFrame.MaterialFrame>((global::Xamarin.Forms.Element)this, "SharpnadoFrameOwnerPic");
            OwnerPic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::FFImageLoading.Forms.CachedImage>((global::Xamarin.Forms.Element)this, "OwnerPic");
            OwnerNameLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "OwnerNameLabel");
            ActivIndic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>((global::Xamarin.Forms.Element)this, "ActivIndic");
            CvMembers = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>((global::Xamarin.Forms.Element)this, "CvMembers");
            // The match area is fetched piece by piece, so each part can be shown, hidden or
            // updated on its own.
            StackMatchBase = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "StackMatchBase");
            SharpnadoFrameMatch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Sharpnado.MaterialFrame.MaterialFrame>((global::Xamarin.Forms.Element)this, "SharpnadoFrameMatch");
            StackMatch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element)this, "StackMatch");
            MatchBtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ImageButton>((global::Xamarin.Forms.Element)this, "MatchBtn");
            MatchActivIndic = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>((global::Xamarin.Forms.Element)this, "MatchActivIndic");
            ProgressBarMatching = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ProgressBar>((global::Xamarin.Forms.Element)this, "ProgressBarMatching");
            // After this last lookup, every field is assigned, provided each name exists in the
            // markup.
            MatchText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((global::Xamarin.Forms.Element)this, "MatchText");
        }
    }
}
