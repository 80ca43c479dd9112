/*
 * Describes a published firmware build and compares versions numerically through System.Version,
 * not as text.
 */
using System;
using System.Collections.Generic;

namespace SylaLix.Shared.PublicApi.Firmware
{
    public class Firmware
    {
        public FirmwareVersion? Version { get; init; }

        /// <summary>SHA-256 of the archive's <c>.version</c> file</summary>
        public string? Hash { get; init; }

        public string? DownloadUrl { get; init; }
    }

    public class FirmwareVersion : IComparable<FirmwareVersion>
    {
        public string Version { get; init; } = string.Empty;

        /// <summary>
        /// Accepts only text that System.Version can parse and keeps that text as given; on failure
        /// the ref argument is left unchanged.
        /// </summary>
        public static bool TryParse(string text, ref FirmwareVersion version)
        {
            if (!System.Version.TryParse(text, out _))
                return false;

            version = new FirmwareVersion { Version = text };
            return true;
        }

        public int CompareTo(FirmwareVersion? other)
        {
            if (other == null)
                return 1;

            // Unparseable text yields null, which the default comparer orders below any version,
            // so "1.10" beats "1.9", junk sorts lowest and two junk values compare equal.
            System.Version.TryParse(Version, out var version);
            System.Version.TryParse(other.Version, out var otherVersion);
            return Comparer<System.Version?>.Default.Compare(version, otherVersion);
        }
    }
}
