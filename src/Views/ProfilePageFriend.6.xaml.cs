/*
 * Builds one preference card in code and returns it. The card is a centered, acrylic-styled
 * MaterialFrame holding a vertical stack: an icon image bound to PrefPic sits above a transparent
 * ListView bound to FriendPrefList, and an outer StackLayout wraps the frame. Every value is a
 * binding path, so the card shows whatever item becomes its BindingContext.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using ImageCircle.Forms.Plugin.Abstractions;
using FenleRen.Models;
using FenleRen.ViewModels;
using MagicGradients;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using System.Linq.Expressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
	public partial class ProfilePageFriend
	{
		private static object LoadFriendPrefTemplate()
		{
			var frame = new MaterialFrame
			{
				StyleId = "SharpnadoFrame",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 0),
				HasShadow = true,
				HeightRequest = 200,
				WidthRequest = 175
			};
			// Dynamic resources are looked up by key at runtime and follow later changes to those
			// resource entries.
			frame.SetDynamicResource(MaterialFrame.AcrylicGlowColorProperty, "CommonBackgroundColor");
			frame.SetDynamicResource(VisualElement.StyleProperty, "AcrylicFrame");

			var content = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};

			var prefImage = new Image
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				ScaleX = 1,
				ScaleY = 1,
				HeightRequest = 60,
				WidthRequest = 60
			};
			prefImage.SetBinding(Image.SourceProperty, "PrefPic");
			content.Children.Add(prefImage);

			var prefList = new ListView
			{
				BackgroundColor = Color.Transparent
			};
			prefList.SetBinding(ListView.ItemsSourceProperty, "FriendPrefList");
			content.Children.Add(prefList);

			frame.Content = content;

			var root = new StackLayout();
			root.Children.Add(frame);
			// The return type is object, matching LoadDataTemplate in the loader that calls this
			// method.
			return root;
		}
	}
}
