/*
 * Kinds of message the app can show, from confirmation to warning.
 */
namespace Quavenor
{
    public enum NotificationType
    {
        Confirmation,
        Notification,
        Success,
        Error,
        Warning
    }
}
