/*
 * Builds in code the visual tree for one preference card: an acrylic frame, centred in a stack,
 * that holds an image above a list. The image and list get their data through bindings by path
 * (PrefPic, FriendPrefList), so they show whatever binding context the returned tree receives.
 * Style and colour keys are looked up in the page's own resources first, then in the
 * application's.
 */
using Sharpnado.MaterialFrame;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenleRen.Views
{
    public partial class ProfilePageUserGroupPrivate : ContentPage
    {
		private object CreatePreferenceTemplate()
		{
			var root = new StackLayout();
			var frame = new MaterialFrame();
			var content = new StackLayout();
			var preferencePicture = new Image();
			var friendPreferences = new ListView();

			var nameScope = new NameScope();
			// Each call makes a new scope, so every card can register the name SharpnadoFrame
			// without clashing with the same name in another card.
			NameScope.SetNameScope(root, nameScope);
			((INameScope)nameScope).RegisterName("SharpnadoFrame", frame);
			if (frame.StyleId == null)
			{
				frame.StyleId = "SharpnadoFrame";
			}

			frame.VerticalOptions = LayoutOptions.Center;
			frame.HorizontalOptions = LayoutOptions.Center;
			frame.Margin = new Thickness(0d, 0d, 0d, 0d);
			frame.HasShadow = true;
			if (FindStaticResource("CommonBackgroundColor") is Color glowColor)
			{
				frame.AcrylicGlowColor = glowColor;
			}
			frame.HeightRequest = 200d;
			frame.WidthRequest = 175d;
			// The values set above are local values, so they take precedence over this style's
			// setters. A missing or non-Style key leaves Style null.
			frame.Style = FindStaticResource("AcrylicFrame") as Style;

			content.Orientation = StackOrientation.Vertical;
			content.VerticalOptions = LayoutOptions.Center;
			content.HorizontalOptions = LayoutOptions.Center;

			preferencePicture.SetBinding(Image.SourceProperty, "PrefPic");
			preferencePicture.VerticalOptions = LayoutOptions.Start;
			preferencePicture.HorizontalOptions = LayoutOptions.Center;
			preferencePicture.ScaleX = 1d;
			preferencePicture.ScaleY = 1d;
			preferencePicture.HeightRequest = 60d;
			preferencePicture.WidthRequest = 60d;
			content.Children.Add(preferencePicture);

			friendPreferences.SetBinding(ListView.ItemsSourceProperty, "FriendPrefList");
			friendPreferences.BackgroundColor = Color.Transparent;
			content.Children.Add(friendPreferences);

			frame.Content = content;
			root.Children.Add(frame);
			return root;
		}

		/// <summary>
		/// Returns the first match from the page's Resources, then from Application.Current's, or
		/// null when neither holds the key. Callers therefore test the result's type before they
		/// use it.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
    }
}
