/*
 * Opens or creates a Zip, GZip or Tar archive that can be edited and saved through SharpCompress.
 * OpenArchive reads a non-empty seekable stream as an existing archive and otherwise creates a new
 * one of the requested format. AddEntry and RemoveEntry change the library archive and the
 * inherited Entries list together so both stay in step. Save writes back using writer options
 * picked by the stored format, and Close disposes both the stream and the archive.
 */
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Writers;
using SharpCompress.Writers.GZip;
using SharpCompress.Writers.Tar;
using SharpCompress.Writers.Zip;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SylaLix.Shared.Utils.Models.Compression
{
    public class ScWritableArchive : Archive<SharpCompress.Archives.IArchiveEntry>, IWritableArchive<SharpCompress.Archives.IArchiveEntry>
    {
        private Stream? _stream;
        /// <summary>
        /// Taken from the format argument even when an existing archive is opened; it only selects
        /// writer options on save.
        /// </summary>
        private ArchiveFormat _archiveFormat;

        private static IReadOnlyDictionary<ArchiveFormat, ArchiveType> Types
        {
            get;
        } = new Dictionary<ArchiveFormat, ArchiveType>
        {
            { ArchiveFormat.Zip, ArchiveType.Zip },
            { ArchiveFormat.GZip, ArchiveType.GZip },
            { ArchiveFormat.Tar, ArchiveType.Tar },
        };

        /// <summary>
        /// Shared instances: Tar is written uncompressed, Zip uses LZMA, and GZip uses the
        /// defaults.
        /// </summary>
        private static IReadOnlyDictionary<ArchiveFormat, WriterOptions> WriterOptions
        {
            get;
        } = new Dictionary<ArchiveFormat, WriterOptions>
        {
            { ArchiveFormat.Tar, new TarWriterOptions(CompressionType.None, false) },
            { ArchiveFormat.Zip, new ZipWriterOptions(CompressionType.LZMA) },
            { ArchiveFormat.GZip, new GZipWriterOptions() },
        };

        private readonly IWritableArchive? _archive;

        private IWritableArchive? Archive
        {
            get => _archive;
            init
            {
                _archive = value ?? throw new ArgumentException("Archive is null.");
                Entries.AddRange(_archive.Entries.Select(i => new ScArchiveEntry(i)));
            }
        }

        private ScWritableArchive()
        {
        }

        public void AddEntry(string filePath, string key)
        {
            var entry = _archive?.AddEntry(key, new FileInfo(filePath));
            if (entry != null)
                Entries.Add(new ScArchiveEntry(entry));
        }

        public void AddEntry(Stream entryStream, string key)
        {
            // Rewinding stores the whole stream, so it must be seekable. The archive does not
            // close it, so the caller keeps it open until Save.
            entryStream.Position = 0; // seek the start of your stream
            var entry = _archive?.AddEntry(key, entryStream, false, entryStream.Length);
            if (entry != null)
                Entries.Add(new ScArchiveEntry(entry));
        }

        public void RemoveEntry(IArchiveEntry entry)
        {
            // Matched by key; when no entry has that key the call does nothing.
            var foundEntry = _archive?.Entries.FirstOrDefault(i => i.Key == entry.Key);

            if (foundEntry == default)
                return;

            _archive?.RemoveEntry(foundEntry);
            Entries.RemoveAll(i => i.Entry == foundEntry);
        }

        public static ScWritableArchive OpenArchive(Stream stream, ArchiveFormat format = ArchiveFormat.Zip)
        {
            if (stream is not { CanRead: true })
                throw new IOException("Can't read stream to open archive.");

            // A detected archive type that isn't writable makes the cast throw
            // InvalidCastException.
            var archive = stream is { CanSeek: true, Length: > 0 }
                ? (IWritableArchive)SharpCompress.Archives.ArchiveFactory.Open(stream)
                : SharpCompress.Archives.ArchiveFactory.Create(Types[format]);

            // Archive's init accessor fills Entries from the opened or new archive.
            return new ScWritableArchive
            {
                _stream = stream,
                Archive = archive,
                _archiveFormat = format
            };
        }

        public void Save(Stream outStream)
        {
            Archive?.SaveTo(outStream, WriterOptions[_archiveFormat]);
        }

        public void Save()
        {
            if (_stream is { CanSeek: true, Length: > 0 })
            {
                // The old entries are read from this stream, so the archive is written elsewhere first
                var saved = new MemoryStream();
                Archive?.SaveTo(saved, WriterOptions[_archiveFormat]);
                // Truncates the source only after the new bytes are fully buffered, then copies
                // them in.
                _stream.SetLength(0);
                saved.WriteTo(_stream);
                return;
            }

            // Reached for an empty or non-seekable stream, which opening treated as a new archive,
            // so nothing is read from it while writing.
            Archive?.SaveTo(_stream, WriterOptions[_archiveFormat]);
        }

        public override void ExtractAll(string directory)
        {
            if (File.Exists(directory))
                throw new ArgumentException("Not a directory.");

            Directory.CreateDirectory(directory);

            // Extraction here is left to the library with its default options.
            Archive?.WriteToDirectory(directory);
        }

        /// <summary>
        /// Same as ScArchive.ExtractAsync: entry bytes are concatenated into outStream in order.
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
            Archive?.Dispose();
        }
    }
}
