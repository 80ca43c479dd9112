/*
 * Tests ScArchive reading and ScWritableArchive writing of zip, tar and gzip data. Zip builds a
 * fixture in the temp folder where a key ending in a slash becomes an empty directory entry and
 * any other key holds "content of" plus its name. Read flattens an archive to sorted key=content
 * pairs, so the order of entries does not matter. Writable archives are saved to a stream,
 * reopened to add more, and read back with ScArchive to check every entry.
 */
using System.IO.Compression;
using System.Text;
using SylaLix.Shared.Utils.Models.Compression;

namespace SylaLix.Tests.Shared;

public sealed class ArchiveTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "SylaLix.Tests-" + Guid.NewGuid());

    public ArchiveTests() => Directory.CreateDirectory(Path.Combine(_folder, "target"));

    public void Dispose() => Directory.Delete(_folder, true);

    private string Zip(params string[] keys)
    {
        var path = Path.Combine(_folder, "test.zip");
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var key in keys)
        {
            using var writer = new StreamWriter(zip.CreateEntry(key).Open());
            writer.Write(key.EndsWith('/') ? "" : "content of " + key);
        }

        return path;
    }

    private static string Read(ScArchive archive) =>
        string.Join(",", archive.Files.Select(i =>
        {
            using var reader = new StreamReader(i.Entry.OpenEntryStream());
            return i.Key + "=" + reader.ReadToEnd();
        }).Order());

    [Fact]
    public async Task Read_ListsAndExtractsTheEntries()
    {
        // The three entries split into one directory and two files.
        var archive = ScArchive.OpenArchive(Zip("dir/", "dir/inner.txt", "top.txt"));

        Assert.Equal(3, archive.Entries.Count);
        Assert.Equal(["dir/"], archive.Directories.Select(i => i.Key));
        Assert.Equal(["dir/inner.txt", "top.txt"], archive.Files.Select(i => i.Key).Order());

        var target = Path.Combine(_folder, "target");
        // ExtractAll creates the dir subfolder for the nested entry.
        archive.ExtractAll(target);
        Assert.Equal("content of dir/inner.txt", await File.ReadAllTextAsync(Path.Combine(target, "dir", "inner.txt")));

        var output = new MemoryStream();
        // ExtractAsync writes the chosen entries into one stream; with only top.txt selected it
        // holds just that text.
        await archive.ExtractAsync(output, archive.Files.Where(i => i.Key == "top.txt"));
        Assert.Equal("content of top.txt", Encoding.UTF8.GetString(output.ToArray()));
        archive.Close();

        await using var stream = File.OpenRead(Path.Combine(_folder, "test.zip"));
        // Reopening from an open file stream gives the same three entries.
        Assert.Equal(3, ScArchive.OpenArchive(stream).Entries.Count);
    }

    [Fact]
    public void Read_RefusesAnEntryOutsideTheTarget()
    {
        // The entry climbs out of the target folder, so extraction throws IOException and writes
        // nothing there.
        var archive = ScArchive.OpenArchive(Zip("../outside.txt"));

        Assert.Throws<IOException>(() => archive.ExtractAll(Path.Combine(_folder, "target")));
        Assert.False(File.Exists(Path.Combine(_folder, "outside.txt")));
    }

    [Theory]
    [InlineData(ArchiveFormat.Zip)]
    [InlineData(ArchiveFormat.Tar)]
    public void Write_AddsAndRemovesEntries(ArchiveFormat format)
    {
        var file = Path.Combine(_folder, "a.txt");
        File.WriteAllText(file, "from a file");
        // This entry comes from a different archive, yet after RemoveEntry the assertion below
        // expects c.txt gone from the writable one.
        var removed = ScArchive.OpenArchive(Zip("c.txt")).Entries.Single().Entry;
        var stream = new MemoryStream();

        var archive = ScWritableArchive.OpenArchive(stream, format);
        archive.AddEntry(file, "docs/a.txt");
        archive.AddEntry(new MemoryStream("from a stream"u8.ToArray()), "b.txt");
        archive.AddEntry(new MemoryStream("removed"u8.ToArray()), "c.txt");
        archive.RemoveEntry(removed);
        Assert.Equal(["docs/a.txt", "b.txt"], archive.Entries.Select(i => i.Key));
        archive.Save();

        // Rewinding lets the saved bytes be reopened, and the entries written before must survive
        // the second save beside d.txt.
        stream.Position = 0;
        var reopened = ScWritableArchive.OpenArchive(stream, format);
        reopened.AddEntry(new MemoryStream("added later"u8.ToArray()), "d.txt");
        reopened.Save();

        // The bytes are copied into a new stream so reading starts from the beginning of the saved
        // data.
        var read = ScArchive.OpenArchive(new MemoryStream(stream.ToArray()));
        Assert.Equal("b.txt=from a stream,d.txt=added later,docs/a.txt=from a file", Read(read));
        read.ExtractAll(Path.Combine(_folder, "target"));
        Assert.Equal("from a file", File.ReadAllText(Path.Combine(_folder, "target", "docs", "a.txt")));
    }

    [Fact]
    public void Write_GZipHoldsOneEntrySavedToAnotherStream()
    {
        // GZip holds a single entry, and Save(output) writes it to a stream other than the one the
        // archive was opened on.
        var archive = ScWritableArchive.OpenArchive(new MemoryStream(), ArchiveFormat.GZip);
        archive.AddEntry(new MemoryStream("gzipped"u8.ToArray()), "g.txt");
        var output = new MemoryStream();
        archive.Save(output);

        var read = ScArchive.OpenArchive(new MemoryStream(output.ToArray()));
        using var reader = new StreamReader(read.Files.Single().Entry.OpenEntryStream());
        Assert.Equal("gzipped", reader.ReadToEnd());
    }
}
