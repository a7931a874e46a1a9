/*
 * Contract for registering, removing and refreshing this device's push-notification registration.
 */
using System.Threading.Tasks;

namespace FenleRen.Services
{
    public interface INotificationRegistrationService
    {
        Task RegisterDeviceAsync(params string[] tags);
        Task DeregisterDeviceAsync();
        Task RefreshRegistrationAsync();
    }
}
