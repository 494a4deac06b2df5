// Stand-in for Android (Android.Content.ClipboardManager, ClipData, ClipDescription), written for this app from its
// callers: the device's clipboard. Nothing on this device copies text, so it holds no clip.
using System.Collections.Generic;

namespace Android.Content
{
    public class ClipboardManager : Java.Lang.Object
    {
        private readonly List<IOnPrimaryClipChangedListener> _listeners = new List<IOnPrimaryClipChangedListener>();

        internal ClipboardManager()
        {
        }

        public ClipData PrimaryClip { get; private set; }

        public bool HasPrimaryClip => PrimaryClip != null;

        public string Text => PrimaryClip?.Text;

        public void AddPrimaryClipChangedListener(IOnPrimaryClipChangedListener what)
        {
            lock (_listeners) _listeners.Add(what);
        }

        public interface IOnPrimaryClipChangedListener
        {
            void OnPrimaryClipChanged();
        }
    }

    public class ClipData : Java.Lang.Object
    {
        internal ClipData(string text)
        {
            Text = text;
        }

        internal string Text { get; }

        public ClipDescription Description { get; } = new ClipDescription();
    }

    /// <summary>A clip of this device holds plain text.</summary>
    public class ClipDescription : Java.Lang.Object
    {
        public bool HasMimeType(string mimeType) => mimeType == "text/plain" || mimeType == "text/*" || mimeType == "*/*";
    }
}
