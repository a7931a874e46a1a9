// Stand-in for the FenleRen backend (push registration, api/notifications/installations): keeps each phone's
// installation (id, platform, push channel token, tags) for the signed-in user, as the Notification Hubs
// installation API does; nothing is pushed, there is no push service here.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/notifications")]
    public class NotificationsController : Controller
    {
        readonly Store store;

        public NotificationsController(Store store)
        {
            this.store = store;
        }

        public class InstallationBody
        {
            public string installationId { get; set; }
            public string platform { get; set; }
            public string pushChannel { get; set; }
            public List<string> tags { get; set; }
        }

        static readonly string[] Platforms = { "fcm", "apns", "wns" };

        [HttpPut("installations")]
        public IActionResult UpdateInstallation([FromBody] InstallationBody b)
        {
            // Only fcm, apns and wns pass here, in any letter case, and a missing pushChannel is
            // stored as empty; Notification Hubs also takes other platforms, such as adm and
            // baidu, and requires a push channel in each installation.
            if (b == null || string.IsNullOrWhiteSpace(b.installationId) || !Platforms.Contains(b.platform?.ToLowerInvariant()))
                return BadRequest();
            var userId = User.UserId();
            lock (store.Gate)
            {
                if (store.Installations.TryGetValue(b.installationId, out var existing) && existing.UserId != userId)
                    store.Installations.Remove(b.installationId);
                store.Installations[b.installationId] = new DeviceInstallationRecord
                {
                    InstallationId = b.installationId,
                    Platform = b.platform.ToLowerInvariant(),
                    PushChannel = b.pushChannel ?? string.Empty,
                    Tags = (b.tags ?? new List<string>()).Where(t => !string.IsNullOrWhiteSpace(t)).Distinct().ToList(),
                    UserId = userId,
                };
            }
            return Ok();
        }

        [HttpDelete("installations/{installationId}")]
        public IActionResult DeleteInstallation(string installationId)
        {
            lock (store.Gate)
            {
                if (!store.Installations.TryGetValue(installationId, out var existing)) return NotFound();
                if (existing.UserId != User.UserId()) return Forbid();
                store.Installations.Remove(installationId);
            }
            return Ok();
        }
    }
}
