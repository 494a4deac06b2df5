/*
 * Contract for a platform service that force-dismisses the on-screen keyboard.
 */
namespace Infra.Common.Services
{
    public interface IForceKeyboardDismissalService
    {
        void DismissKeyboard();
    }
}
