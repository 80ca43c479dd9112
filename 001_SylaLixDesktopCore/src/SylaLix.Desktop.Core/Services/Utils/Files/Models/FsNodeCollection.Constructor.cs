/*
 * Fills the collection by passing each path string to AddNode; null nodes add nothing, and a null
 * separator or case flag keeps the property's current default.
 */
using System;
using System.Collections.Generic;

namespace SylaLix.Desktop.Core.Services.Utils.Files.Models
{
    public partial class FsNodeCollection
    {
        /// <summary>
        /// Only an explicit false gives case-insensitive comparison; null and true both compare
        /// ordinally.
        /// </summary>
        public FsNodeCollection(IEnumerable<String>? nodes, Char? separator = null, Boolean? caseSensitive = null)
            : base(caseSensitive == false ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
            Separator = separator ?? Separator;
            CaseSensitive = caseSensitive ?? CaseSensitive;
            foreach (var node in nodes ?? [])
            {
                AddNode(node);
            }
        }
    }
}
