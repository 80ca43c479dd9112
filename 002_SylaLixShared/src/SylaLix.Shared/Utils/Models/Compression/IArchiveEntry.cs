/*
 * Read-only view of one archive entry that wraps an underlying entry of type T; out makes it
 * covariant in T.
 */
namespace SylaLix.Shared.Utils.Models.Compression
{
    public interface IArchiveEntry<out T>
    {
        T Entry { get; }
        string Key { get; }
        ulong Size { get; }
        ulong CompressedSize { get; }
        bool Compressed { get; }
        EntryType Type { get; }
        long Crc { get; }
        bool Encrypted { get; }
    }
}
