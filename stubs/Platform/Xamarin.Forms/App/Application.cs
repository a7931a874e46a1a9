// Stand-in for Xamarin.Forms (Application): Current, MainPage (each change is printed on the phone's screen and moves
// OnAppearing/OnDisappearing), Resources, Properties, the modal stack and the OnStart/OnSleep/OnResume cycle.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;

namespace Xamarin.Forms
{
    public class Application : Element, IResourcesProvider
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;
        readonly List<Page> modalStack = new List<Page>();

        public Application()
        {
            Current = this;
        }

        public static Application Current
        {
            get => current;
            set { current = value; Screen.Reset(); }
        }

        internal bool IsStarted { get; private set; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (ReferenceEquals(mainPage, value)) return;
                OnPropertyChanging();
                foreach (var m in modalStack) RemoveLogicalChild(m);
                modalStack.Clear();
                if (mainPage != null) RemoveLogicalChild(mainPage);
                mainPage = value;
                if (value != null) AddLogicalChild(value);
                OnPropertyChanged();
                if (ReferenceEquals(Current, this))
                {
                    Screen.Print("[main page] " + Screen.Describe(value));
                    Screen.Refresh();
                }
            }
        }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public ResourceDictionary Resources
        {
            get => resources ??= new ResourceDictionary();
            set { resources = value; OnResourcesContextChanged(); }
        }

        public bool IsResourcesCreated => resources != null;

        /// <summary>
        /// Properties start empty and are never written anywhere, so they are lost when the program
        /// ends; Xamarin.Forms saves them to storage and reloads them on the next start.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // What Android does when the activity starts: OnStart, then the pages on screen appear.
        public void SendStart()
        {
            OnStart();
            IsStarted = true;
            Screen.Refresh();
        }

        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();

        public IReadOnlyList<Page> ModalStack => modalStack;

        internal Task PushModalAsync(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            modalStack.Add(page);
            AddLogicalChild(page);
            Screen.Print("[modal] " + Screen.Describe(page));
            Screen.Refresh();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModalAsync()
        {
            if (modalStack.Count == 0) return Task.FromResult<Page>(null);
            var page = modalStack[modalStack.Count - 1];
            modalStack.RemoveAt(modalStack.Count - 1);
            Screen.Print("[modal pop] " + Screen.Describe(page));
            Screen.Refresh();
            RemoveLogicalChild(page);
            return Task.FromResult(page);
        }
    }
}
