/*
 * Declares the controls that the PrivateGroupMembersView methods drive. These are the match
 * button, spinner, progress bar, label and containers toggled during matching, plus CvMembers,
 * whose ItemsSource is rebound after a successful match.
 */
using FFImageLoading.Forms;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class PrivateGroupMembersView
    {
        Label PrivateEventTitle;
        Label LeaveGroupText;
        Label DeleteGroupText;
        Label OwnerNameLabel;
        Label MatchText;
        StackLayout StackLeaveGroup;
        StackLayout StackDeleteGroup;
        StackLayout StackMatchBase;
        StackLayout StackMatch;
        ImageButton LeaveGroupBtn;
        ImageButton DeleteGroupBtn;
        ImageButton MatchBtn;
        ActivityIndicator ActivIndic;
        ActivityIndicator MatchActivIndic;
        CachedImage EventPic;
        CachedImage OwnerPic;
        MaterialFrame SharpnadoFrameMatch;
        MaterialFrame SharpnadoFrameOwnerPic;
        public CollectionView CvMembers;
        ProgressBar ProgressBarMatching;
    }
}
