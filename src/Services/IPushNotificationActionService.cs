using System;
using FenleRen.Models;

namespace FenleRen.Services
{
    // The pages subscribe to ActionTriggered (LoginPage, PopUpPageLogin); PushNotificationActionService raises it.
    public interface IPushNotificationActionService : INotificationActionService
    {
        event EventHandler<PushAction> ActionTriggered;
    }
}
