/// <summary>
/// Android-side helpers of the client.
/// </summary>
public static class AndroidHelper {
	/// <summary>
	/// The package name of the store that installed the client, or null when unknown. The desktop
	/// player has no installer, so it is always null here.
	/// </summary>
	public static string getInstallerPackageName() {
		return null;
	}
}
