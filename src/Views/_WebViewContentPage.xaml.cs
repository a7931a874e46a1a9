/*
 * Code-behind for a page that hosts a web view, optionally setting its address and title when
 * constructed, with toolbar handlers that move back, forward or reload within the view's own
 * history.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class _WebViewContentPage : ContentPage
	{
		public _WebViewContentPage(string url, string title=null)
		{
			InitializeComponent();

			try
			{
				// A null or empty url leaves the web view's source untouched. The title is applied
				// whenever it is non-null, so an empty string clears it.
				if (!string.IsNullOrEmpty(url))
					WebViewContent.Source = url;

				if (title != null)
					Title = title;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("Exception in HandleHyperLink - Any edits needed for the URL as set\n" +
					"Make sure to remove the slash at the beginning of the URL passed in.\n Exception: " + ex);
			}
		}


		void ToolbarBack(object sender, EventArgs e)
		{
			try
			{
				// The CanGoBack and CanGoForward checks make back and forward do nothing at either
				// end of the history.
				if (this.WebViewContent.CanGoBack)
				{
					this.WebViewContent.GoBack();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("Exception in ToolbarBack - " +
					"Make sure to remove the slash at the beginning of the URL passed in.\n Exception: " + ex);
			}

		}

		void ToolbarForward(object sender, EventArgs e)
		{
			try
			{
				if (this.WebViewContent.CanGoForward)
				{
					this.WebViewContent.GoForward();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine("Exception in ToolbarForward - Make sure to remove the slash at the beginning of the URL passed in." +
					" Exception: " + ex);
			}
		}

		void ToolbarRefresh(object sender, EventArgs e)
		{
			// Reloads the current content without any check, so it also runs when no url was set.
			this.WebViewContent.Reload();
		}
	}//class
}//namespace
