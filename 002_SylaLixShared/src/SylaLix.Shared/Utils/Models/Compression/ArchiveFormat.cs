/*
 * Selects among the Zip, GZip and Tar archive formats.
 */
namespace SylaLix.Shared.Utils.Models.Compression
{
    public enum ArchiveFormat
    {
        Zip,
        GZip,
        Tar
    }
}
