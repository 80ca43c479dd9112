/*
 * Node of an in-memory path tree: a file or a directory, with its own name, its full path and its
 * children keyed by name.
 */
using SylaLix.Desktop.Core.Services.Utils.Files.Results;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Models
{
    public class FsNode
    {
        public NodeType Type { get; set; }
        public String Name { get; set; } = String.Empty;
        public String FullName { get; set; } = String.Empty;
        public FsNodeCollection Children { get; } = new FsNodeCollection(null, null, null);
    }
}
