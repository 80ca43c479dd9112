/*
 * Tells a file node from a directory node.
 */
namespace SylaLix.Desktop.Core.Services.Utils.Files.Models;

public enum NodeType
{
    File,
    Directory
}
