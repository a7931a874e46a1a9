/*
 * Opens every concrete page and popup type in the app's assembly, one at a time, on a freshly
 * started app with a newly registered user logged in, and collects each failure instead of
 * stopping at the first. Tab pages are sorted first, so the child page types they show are
 * recorded and then skipped. Each page is built with its fewest-parameter constructor and the
 * values from Argument. It is then pushed onto the popup stack or the Shell navigation, run until
 * the UI loop is idle, and popped back so the next page starts from the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace FenleRen.Tests
{
    [Collection("pages")]
    public class PagesTests
    {
        // What the app's callers hand a page: a list holds one item, as when the app opens a page for its items.
        static object Argument(Type type)
        {
            if (type == typeof(string)) return "";
            // Value types get their default value, such as 0 or false.
            if (type.IsValueType) return Activator.CreateInstance(type);
            // Any reference type other than string or List<T> gets null.
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(List<>)) return null;
            var list = (System.Collections.IList)Activator.CreateInstance(type);
            // The single element comes from the element type's parameterless constructor, so a
            // List<T> argument holds one new T.
            list.Add(Activator.CreateInstance(type.GetGenericArguments()[0]));
            return list;
        }

        [Fact]
        public void Every_page_and_popup_opens_as_the_app_shows_it()
        {
            // A freshly installed app, on which a new user logs in.
            Xamarin.Essentials.Preferences.Clear();
            Plugin.Settings.CrossSettings.Current.Clear();
            var loop = UiLoop.Install();
            var (_, uniqueId) = loop.Run(() => AccountTests.RegisterUser("pw"));
            Assert.True(loop.Run(() => APIService.Login(uniqueId, "pw")));
            var app = new App();
            app.SendStart();
            // Start-up navigation has to settle before the Shell can be used as the root for every
            // push below.
            loop.RunUntilIdle(TimeSpan.FromSeconds(10));
            // The hosted event a host opens, as the hosting list hands it over.
            app.Properties["OwnerEventDetail"] = new Private_Event
            {
                id = Guid.NewGuid(), private_event_Name = "Board games", private_event_City = "Austin", private_event_State = "TX",
                private_event_Day = "12/24/2026 12:00:00 AM", private_event_Time = "07:30:00 PM", private_event_gender = "[\"Female\"]",
                private_event_picURL = AppSettings.DefaultPrivateEventPicURL
            };

            var failures = new List<string>();
            // Shell types are left out because the started app's Shell is the navigation host that
            // every page is pushed onto.
            var pages = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Shell).IsAssignableFrom(t))
                .OrderBy(t => typeof(TabbedPage).IsAssignableFrom(t) ? 0 : 1).ThenBy(t => t.Name);
            // A page the app shows inside a tab page opens with that tab page, which hands it its view model.
            var shownInTabs = new HashSet<Type>();
            // A page opened by another page with that page's view model.
            var openerModels = new Dictionary<Type, Func<object>> { [typeof(Views.IntUsersList)] = () => new InterestsDetailViewModel() };
            foreach (var type in pages)
            {
                if (shownInTabs.Contains(type))
                    continue;
                try
                {
                    // First throws when a type has no public constructor, and that is recorded as
                    // a failure for the type.
                    var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
                    // Some earlier page may have cleared the user_id preference, so the user logs
                    // in again before the next page is built.
                    if (!Xamarin.Essentials.Preferences.ContainsKey("user_id"))
                        loop.Run(() => APIService.Login(uniqueId, "pw"));
                    var page = (Page)ctor.Invoke(ctor.GetParameters().Select(p => Argument(p.ParameterType)).ToArray());
                    if (openerModels.TryGetValue(type, out var model))
                        page.BindingContext = model();
                    if (page is PopupPage popup)
                        loop.Run(() => PopupNavigation.Instance.PushAsync(popup));
                    else
                        loop.Run(() => Shell.Current.Navigation.PushAsync(page));
                    loop.RunUntilIdle(TimeSpan.FromSeconds(10));
                    if (page is TabbedPage tabs)
                        shownInTabs.UnionWith(tabs.Children.Select(c => c.GetType()));
                    // Popups are popped until the stack is empty, since opening one may push
                    // others.
                    if (page is PopupPage)
                        while (PopupNavigation.Instance.PopupStack.Count > 0)
                            loop.Run(() => PopupNavigation.Instance.PopAsync());
                    else
                        loop.Run(() => Shell.Current.Navigation.PopToRootAsync());
                }
                catch (Exception e)
                {
                    // ctor.Invoke wraps a constructor's exception, so GetBaseException reports the
                    // innermost cause.
                    failures.Add(type.Name + ": " + e.GetBaseException());
                }
            }
            Assert.True(failures.Count == 0, "pages that don't open:\n" + string.Join("\n", failures));
        }
    }
}
