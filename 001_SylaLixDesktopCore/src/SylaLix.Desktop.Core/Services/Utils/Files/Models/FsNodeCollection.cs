/*
 * Builds a tree of FsNode entries from separator-delimited relative paths and flattens it back
 * into a list. AddNode splits off the first segment, then reuses or creates a directory node for
 * it. It recurses into that node's Children with the rest, and the final segment becomes a file
 * node. GetNodes walks the tree depth first, listing each node before its descendants.
 */
using System;
using System.Collections.Generic;
using SylaLix.Desktop.Core.Services.Utils.Files.Results;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Models
{
    public partial class FsNodeCollection:Dictionary<String, FsNode>
    {
        public Char Separator { get; set; } = '/';
        public Boolean CaseSensitive { get; set; } = true;

        private void AddNode(FsNode node)
        {
            Add(node.FullName, node);
        }
        /// <summary>
        /// Example: "a/b/c.txt" gives directory "a", directory "b" with FullName "a/b", and file
        /// "c.txt" with FullName "a/b/c.txt". An entry already stored under that name is reused,
        /// but adding the same file twice throws because Dictionary.Add rejects duplicate keys.
        /// "a/" adds only the directory.
        /// </summary>
        public void AddNode(String node, String entryPrefix="")
        {
            int index=node.IndexOf(Separator);
            if (index != -1)
            {
                String name = node[..index];
                FsNode? contained=this.GetValueOrDefault(name);
                FsNode newNode = contained ?? new FsNode(){Name=name, FullName = entryPrefix + name, Type=NodeType.Directory};
                String path=node.Substring(index+1,node.Length-name.Length-1);
                // Child collections start with the '/' default, so copying the separator down
                // keeps a custom separator working below the first level.
                newNode.Children.Separator = Separator;
                if (path.Length > 0)
                    newNode.Children.AddNode(path, $"{entryPrefix}{name}{Separator}");
                if (contained == null)
                {
                    Add(newNode.Name,newNode);
                }
            }
            else
            {
                FsNode newNode = new FsNode(){Name=node, Type=NodeType.File, FullName = entryPrefix + node};
                
                Add(newNode.Name,newNode);
            }
        }

        public List<FsNode> GetNodes()
        {
            List<FsNode> nodes = new List<FsNode>();
            foreach (var node in Values)
            {
                nodes.Add(node);
                nodes.AddRange(node.Children.GetNodes());
            }
            return nodes;
        }
    }
}
