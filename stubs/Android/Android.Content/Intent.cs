// Stand-in for Android (Android.Content.Intent, IntentFilter and related types), written for this app from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    /// <summary>
    /// Intents keep their extras in a dictionary keyed by name, where a later put replaces an
    /// earlier one, and a filter holds the one action given to its constructor.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        /// <summary>
        /// Action, Type and Flags are internal here, so app code cannot read them back, unlike
        /// Android, whose Intent exposes them publicly.
        /// </summary>
        internal string Action { get; private set; }
        public Android.Net.Uri Data { get; internal set; }
        /// <summary>Several items (URIs) an activity returns, e.g. the photos picked in the gallery.</summary>
        public ClipData ClipData { get; internal set; }
        internal string Type { get; private set; }
        internal ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>Sets the data and clears the type.</summary>
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        /// <summary>Sets the type and clears the data.</summary>
        public Intent SetType(string type)
        {
            Data = null;
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, int value) => Put(name, value);

        internal Intent PutExtra(string name, byte[] value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);

        internal object GetExtra(string name) => _extras.GetValueOrDefault(name);

        public byte[] GetByteArrayExtra(string name) => _extras.GetValueOrDefault(name) as byte[];

        public string GetStringExtra(string name) => _extras.GetValueOrDefault(name) as string;

        /// <summary>The long extra of that name; the default when there is none or it holds another type.</summary>
        public long GetLongExtra(string name, long defaultValue) => _extras.GetValueOrDefault(name) is long value ? value : defaultValue;

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        /// <summary>What a receiver or service gets: the intent as it was when sent.</summary>
        internal Intent Copy()
        {
            var copy = new Intent(Action) { Data = Data, ClipData = ClipData, Type = Type, Flags = Flags };
            foreach (var extra in _extras) copy._extras[extra.Key] = extra.Value;
            return copy;
        }

        /// <summary>
        /// Only action, data, type and flags are printed, unlike Android, whose text also marks an
        /// intent that has extras or a clip.
        /// </summary>
        public override string ToString()
            => "Intent { " + string.Join(" ", new[] { ("act", Action), ("dat", Data?.ToString()), ("typ", Type), ("flg", Flags == 0 ? null : "0x" + ((int)Flags).ToString("x")) }
                .Where(p => p.Item2 != null).Select(p => p.Item1 + "=" + p.Item2)) + " }";
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions = new[] { action };
        }

        internal IReadOnlyCollection<string> Actions { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>A receiver the manifest declares (enabled unless Enabled is set false).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        private bool? _enabled;

        public bool Enabled
        {
            get => _enabled ?? true;
            set => _enabled = value;
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public enum TrimMemory
    {
    }
}
