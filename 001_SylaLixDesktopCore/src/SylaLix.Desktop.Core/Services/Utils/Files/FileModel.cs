/*
 * Wraps a file path and keeps its name and extension in step with it; the constructor and every
 * assignment go through one validating setter.
 */
using System;
using SylaLix.Desktop.Core.Services.Utils.Files.Interfaces;

namespace SylaLix.Desktop.Core.Services.Utils.Files
{
    internal class FileModel : IFileModel
    {
        public string Path
        {
            get => _path;
            set => SetPath(value);
        }

        public string Name { get; private set; }
        public string Extension { get; private set; }

        private string _path = "";

        internal FileModel(string path)
        {
            SetPath(path);
        }

        /// <summary>
        /// Rejects null or empty input before any field changes, so a failed set keeps the old
        /// values; "/tmp/a.tar.gz" gives Name "a.tar.gz" and Extension ".gz", and a path without a
        /// dot gives an empty Extension.
        /// </summary>
        private void SetPath(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Path is empty or null.");
            }

            _path = path;
            Name = System.IO.Path.GetFileName(path);
            Extension = System.IO.Path.GetExtension(path);
        }
    }
}
