/*
 * Opens an archive file or stream for reading through SharpCompress, which detects the format from
 * the content. Setting the private Archive property fills the inherited Entries list with
 * ScArchiveEntry wrappers, which ExtractAll and ExtractAsync walk. Every extracted path passes
 * through GetEntryPath so nothing lands outside the target folder. The source stream stays open
 * for entry reads until Close.
 */
using SharpCompress.Archives;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SylaLix.Shared.Utils.Models.Compression
{
    public class ScArchive : Archive<SharpCompress.Archives.IArchiveEntry>
    {
        private Stream? _stream;

        /// <summary>
        /// Joins the target folder and entry key before GetFullPath normalizes the result: '/' on
        /// Unix or macOS, '\' otherwise.
        /// </summary>
        private static char PathSeparator
            => Environment.OSVersion.Platform is PlatformID.Unix or PlatformID.MacOSX ? '/' : '\\';

        private IArchive? _archive;

        private IArchive? Archive
        {
            get => _archive;
            // Rejects null, then adds one wrapper per library entry, so Entries mirrors the
            // archive as opened.
            set
            {
                _archive = value ?? throw new ArgumentException("Archive is null.");
                Entries.AddRange(_archive.Entries.Select(i => new ScArchiveEntry(i)));
            }
        }

        protected ScArchive()
        {
        }

        public static ScArchive OpenArchive(string path, bool createIfNotExists = false, FileAccess access = FileAccess.Read, string? password = null)
        {
            if (!createIfNotExists && !File.Exists(path))
                throw new Exception($"File {path} not found.");

            var stream = File.Open(path, FileMode.OpenOrCreate, access);
            try
            {
                return OpenArchive(stream, password);
            }
            catch
            {
                // Closes the file handle when the stream can't be opened as an archive, then
                // rethrows the original exception.
                stream.Dispose();
                throw;
            }
        }

        public static ScArchive OpenArchive(Stream stream, string? password = null)
        {
            if (stream is not { CanRead: true })
                throw new IOException("Can't read stream to open archive.");

            SharpCompress.Readers.ReaderOptions? readerOptions = null;
            if (!string.IsNullOrEmpty(password))
                readerOptions = new SharpCompress.Readers.ReaderOptions { Password = password };

            var archive = SharpCompress.Archives.ArchiveFactory.Open(stream, readerOptions);

            return new ScArchive
            {
                _stream = stream,
                Archive = archive,
            };
        }

        public override void ExtractAll(string directory)
        {
            if (File.Exists(directory))
                throw new ArgumentException("Not a directory.");

            Directory.CreateDirectory(directory);

            // Empty folders come from directory entries; files still create their own parent
            // folder, as it may have no entry.
            foreach (var entry in Directories)
                Directory.CreateDirectory(GetEntryPath(directory, entry.Key));

            foreach (var entry in Files)
            {
                var path = GetEntryPath(directory, entry.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                entry.Entry.WriteToFile(path,
                    new SharpCompress.Common.ExtractionOptions { Overwrite = true });
            }
        }

        private static string GetEntryPath(string directory, string key)
        {
            var basePath = Path.GetFullPath(directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                basePath += Path.DirectorySeparatorChar;

            // Example: directory "out" and key "../x" resolve beside out, not under "out" plus
            // separator, so this throws. A key resolving to out itself passes because the
            // separator is appended before the comparison.
            var fullPath = Path.GetFullPath(directory + PathSeparator + key);
            if (!(fullPath + Path.DirectorySeparatorChar).StartsWith(basePath, StringComparison.Ordinal))
                throw new IOException($"Entry {key} is outside the target directory.");

            return fullPath;
        }

        /// <summary>
        /// Writes each selected entry's bytes one after another into outStream, with nothing
        /// between them. All entries are used when none are given, and outStream is left open.
        /// </summary>
        public async Task ExtractAsync(Stream outStream, IEnumerable<IArchiveEntry<SharpCompress.Archives.IArchiveEntry>>? entries = null)
        {
            var archiveEntries = entries ?? Entries;

            foreach (var entry in archiveEntries)
            {
                // Open the entry stream for reading
                await using var entryStream = entry.Entry.OpenEntryStream();

                // Copy the entry stream to the output stream using CopyToAsync
                await entryStream.CopyToAsync(outStream);
            }
        }

        public override void Close()
        {
            _stream?.Close();
            _stream?.Dispose();
        }
    }
}
