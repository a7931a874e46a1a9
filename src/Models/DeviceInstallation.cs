using System.Collections.Generic;

namespace FenleRen.Models
{
    // Body of the push registration (api/notifications/installations), sent by NotificationRegistrationService.
    public class DeviceInstallation
    {
        public string installationId { get; set; }
        public string platform { get; set; }
        public string pushChannel { get; set; }
        public List<string> tags { get; set; } = new List<string>();
    }
}
