namespace AppSoatVe.Notification.Services
{
    /// <summary>
    /// The app's notification service; NotificationModule creates it at start.
    /// </summary>
    public interface INotificationService
    {
    }

    public class NotificationService : INotificationService
    {
    }
}
