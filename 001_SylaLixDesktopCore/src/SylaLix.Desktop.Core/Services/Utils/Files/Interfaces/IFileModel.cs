/*
 * Describes a file by its path, name and extension.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Files.Interfaces;

internal interface IFileModel
{
    public string Path { get; }
    public string Name { get; }
    public string Extension { get; }
}
