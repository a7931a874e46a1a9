// Stand-in for Sharpnado.TaskLoaderNotification (toasts) and the Sharpnado.Presentation.Forms namespaces the app
// imports without using anything from them. ShowAsync prints the toast on the phone's screen.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Sharpnado.Presentation.Forms { internal static class NamespacePlaceholder { } }
namespace Sharpnado.Presentation.Forms.RenderedViews { internal static class NamespacePlaceholder { } }
namespace Sharpnado.Presentation.Forms.CustomViews { internal static class NamespacePlaceholder { } }
namespace Sharpnado.Presentation.Forms.Effects { internal static class NamespacePlaceholder { } }

namespace Sharpnado.TaskLoaderNotification
{
    public enum ToastGravity { Top, Center, Bottom }

    public class ToastConfiguration
    {
        public ToastConfiguration(string message) { Message = message; }

        public string Message { get; }
        public ToastGravity Gravity { get; set; } = ToastGravity.Bottom;
        public Color MessageBackgroundColor { get; set; }
    }

    public class DismissableToast : IDisposable
    {
        private readonly ToastConfiguration _configuration;

        public DismissableToast(ToastConfiguration configuration) { _configuration = configuration; }

        public TimeSpan DismissTimeout { get; set; } = TimeSpan.FromSeconds(3);

        public Task ShowAsync()
        {
            Xamarin.Forms.Headless.Screen.Out.WriteLine($"[toast] {_configuration.Message}");
            return Task.CompletedTask;
        }

        public void Dispose() { }
    }
}
