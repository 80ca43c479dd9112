/*
 * Adapts one SharpCompress entry to the IArchiveEntry interface, passing its key, sizes, CRC and
 * flags through.
 */
using SharpCompress.Archives;

using System.Linq;

namespace SylaLix.Shared.Utils.Models.Compression
{
    public class ScArchiveEntry : IArchiveEntry<SharpCompress.Archives.IArchiveEntry>
    {
        internal ScArchiveEntry(SharpCompress.Archives.IArchiveEntry entry)
        {
            Entry = entry;
        }

        public SharpCompress.Archives.IArchiveEntry Entry { get; }

        public string Key => Entry.Key;
        public ulong Size => (ulong)Entry.Size;
        public ulong CompressedSize => (ulong)Entry.CompressedSize;
        public bool Compressed => Entry.CompressionType != SharpCompress.Common.CompressionType.None;

        /// <summary>
        /// An entry is a directory if flagged so or if another entry's key starts with this key
        /// plus '/'. With "docs/a.txt" present, "docs" counts as a directory. Each read scans all
        /// entries.
        /// </summary>
        public EntryType Type
            => !Entry.IsDirectory && !Entry.Archive.Entries.Any(i => i.Key.StartsWith(Key + "/"))
                ? EntryType.File
                : EntryType.Directory;

        public long Crc => Entry.Crc;
        public bool Encrypted => Entry.IsEncrypted;
    }
}
