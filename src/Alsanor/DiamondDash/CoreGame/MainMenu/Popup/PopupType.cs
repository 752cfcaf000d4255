/*
 * Enumerates popup kinds: three error variants and a plain notification.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup;

public enum PopupType
{
    ErrorCrying,
    ErrorConnection,
    ErrorNeedsMigration,
    Notification
}
