/*
 * Holds the outcome of an unpack; Failed returns a new default instance on each access, with
 * Extracted false and ExtractFolder empty.
 */
namespace SylaLix.Desktop.Core.Services.Firmware.Results;

using SylaLix.Desktop.Core.Services.Utils.Files.Models;

public class UnpackResult
{
    public static UnpackResult Failed => new();

    public bool Extracted { get; init; }
    public string ExtractFolder { get; init; } = string.Empty;
    public FsNodeCollection Files { get; init; } = new(null, null, null);
}
