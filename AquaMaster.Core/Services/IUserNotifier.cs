/*
 * Lets shared code show a text message to the user.
 */
namespace AquaMaster.Core.Services
{
    public interface IUserNotifier
    {
        void ShowMessage(string msg);
    }
}
