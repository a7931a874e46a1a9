namespace FenleRen.Services
{
    // Called by the platform's notification code with the "action" of a received push.
    public interface INotificationActionService
    {
        void TriggerAction(string action);
    }
}
