/*
 * Tells file entries from directory entries; Archive filters on it.
 */
namespace SylaLix.Shared.Utils.Models.Compression
{
    public enum EntryType
    {
        File,
        Directory
    }
}
