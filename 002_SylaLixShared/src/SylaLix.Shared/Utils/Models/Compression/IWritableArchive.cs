/*
 * Adds entries from a path or stream under a key, removes entries and saves; in makes it
 * contravariant in T.
 */
using System.IO;

namespace SylaLix.Shared.Utils.Models.Compression
{
    public interface IWritableArchive<in T>
    {
        void AddEntry(string filePath, string key);
        void AddEntry(Stream entryStream, string key);
        void RemoveEntry(T entry);
        void Save(Stream outStream);
        void Save();
    }
}
