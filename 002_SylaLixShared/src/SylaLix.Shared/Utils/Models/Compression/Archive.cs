/*
 * Keeps entries in one mutable list; Files and Directories are lazy filters over it by type, so
 * each enumeration reflects later changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace SylaLix.Shared.Utils.Models.Compression
{
    public abstract class Archive<T>
    {
        public List<IArchiveEntry<T>> Entries { get; } = new();

        public IEnumerable<IArchiveEntry<T>> Files => Entries.Where(i => i.Type == EntryType.File);

        public IEnumerable<IArchiveEntry<T>> Directories => Entries.Where(i => i.Type == EntryType.Directory);

        public abstract void ExtractAll(string directory);

        public abstract void Close();
    }
}
