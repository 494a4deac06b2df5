/*
 * Contract for setting context-action view and background color, optionally for destructive
 * actions, and restoring the views.
 */
using Xamarin.Forms;

namespace Infra.Common.Services
{
    public interface ICustomContextActionsManager
    {
        void RestoreContextActionsViews();
        void SetCustomBackgroundColor(Color color, bool isForDestructive = false);
        void SetCustomView(View view, bool isForDestructive = false);
    }
}
