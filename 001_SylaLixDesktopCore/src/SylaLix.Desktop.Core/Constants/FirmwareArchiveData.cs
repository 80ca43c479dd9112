/*
 * Names the version and firmware entries in a firmware archive, plus an entry prefix.
 */
namespace SylaLix.Desktop.Core.Constants;

public class FirmwareArchiveData
{
    public static string VersionFile = ".version";
    public static string FirmwareFile = "fw";
    public static string EntryPrefix = "./";
}
