// Stand-in for Plugin.InputKit's RadioButtonGroupView: a StackLayout in which checking one
// RadioButton unchecks the others.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButtonGroupView : StackLayout
    {
        internal void UncheckOthers(RadioButton checkedButton)
        {
            foreach (var child in Children)
            {
                if (child is RadioButton button && button != checkedButton)
                    button.IsChecked = false;
            }
        }
    }
}
