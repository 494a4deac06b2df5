/// <summary>
/// Holds source control and version facts as compile-time constants, grouped into nested classes
/// for commit, branch and tag details and for the two version forms.
/// </summary>
internal class ThisAssembly {
	public class Git {
		public const bool IsDirty = false;
		/// <summary>
		/// Holds the same value as IsDirty, written as text.
		/// </summary>
		public const string IsDirtyString = "false";
		public const string Branch = "release-4.6.0-rc2";
		public const string Commit = "d0dc59903";
		public const string Sha = "d0dc59903e6e773b0d163b9b9777247f32e8134b";
		public const string Commits = "446";
		public const string Tag = "release-4.6.0-rc2";
		public const string BaseTag = "release-4.6.0-rc2";
		public class BaseVersion {
			public const string Major = "4";
			public const string Minor = "6";
			public const string Patch = "0";
		} public class SemVer {
			public const string Major = "4";
			public const string Minor = "6";
			/// <summary>
			/// This Patch equals the Commits value, 446, while BaseVersion keeps Patch at 0; Major
			/// and Minor match in both groups.
			/// </summary>
			public const string Patch = "446";
			public const string Label = "";
			public const string DashLabel = "";
			public const string Source = "File";
		}
	}
}
