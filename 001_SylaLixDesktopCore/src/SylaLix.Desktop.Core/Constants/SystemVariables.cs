/*
 * Reports host platform facts: whether it is Unix-like, which path separator to use, and where
 * per-user app data lives.
 */
namespace SylaLix.Desktop.Core.Constants;

public static class SystemVariables
{
    public static bool IsUnix
    {
        get
        {
            var platform = Environment.OSVersion.Platform;
            // macOS counts as Unix here, so Unix settings and '/' paths apply on it too.
            if (platform == PlatformID.Unix || platform == PlatformID.MacOSX)
                return true;
            return false;
        }
    }

    public static char PathSeparator
    {
        get { return IsUnix ? '/' : '\\'; }
    }

    public static string LocalAppDataFolder
    {
        get
        {
            var platform = Environment.OSVersion.Platform;
            // On Unix-like systems this builds home + "/.local/share/" with a trailing slash. On
            // Windows it returns the roaming ApplicationData folder with no trailing separator.
            var localAppData = platform == PlatformID.Unix || platform == PlatformID.MacOSX
                ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/.local/share/"
                : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            return localAppData;
        }
    }
}
