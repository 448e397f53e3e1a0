/// <summary>
/// The client build's version and bundle id, as the build writes them: version 1000 reads as
/// "1.0.0" (major = version / 1000).
/// </summary>
public static class CurrentBundleVersion {
	public static readonly uint version = 1000;
	public static readonly string bundleIdentifier = "com.example.starship";
}
