// Stand-in for Android (Android.Content.ClipboardManager, ClipData, ClipDescription), written for this app from its
// callers: the device's clipboard, and the clips of URIs an activity returns. Nothing on this device copies text, so it holds no clip.
using System.Collections.Generic;
using System.Linq;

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

    /// <summary>A clip: the clipboard's text, or the URIs an activity returns (e.g. the photos picked in the gallery).</summary>
    public class ClipData : Java.Lang.Object
    {
        private readonly Item[] _items = new Item[0];

        internal ClipData(string text)
        {
            Text = text;
        }

        internal ClipData(IEnumerable<Android.Net.Uri> uris)
        {
            _items = uris.Select(u => new Item(u)).ToArray();
        }

        internal string Text { get; }

        public ClipDescription Description { get; } = new ClipDescription();

        public int ItemCount => _items.Length;

        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            internal Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    /// <summary>A clip of this device holds plain text.</summary>
    public class ClipDescription : Java.Lang.Object
    {
        public bool HasMimeType(string mimeType) => mimeType == "text/plain" || mimeType == "text/*" || mimeType == "*/*";
    }
}
