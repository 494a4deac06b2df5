// Stand-in for Rg.Plugins.Popup's MoveAnimation: how a popup moves in and out; the device's
// renderer plays it.
namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center
    }

    public class MoveAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}
