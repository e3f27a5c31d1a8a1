/*
 * Parses a PowerShell path string once, in the constructor. It reads an optional provider prefix
 * before "::", then either a direct "\\host" part or an optional drive before the next ":", and
 * finally the remaining segments split on '\' or '/' with empty ones dropped. All properties are
 * set there and only read afterwards; Level, the segment count, is what the navigation provider
 * uses to choose an item kind. The IsValid overloads add checks on top of IsSyntaxCorrect, while
 * BuildPath, AppendChild and GetParentPath produce new strings or instances from the parsed
 * pieces.
 */
using System;
using System.Linq;
using System.Text;

namespace SoltaNor.Shell
{
    /// <summary>
    /// Repräsentiert einen Pfad, der als Pfadparameter übergeben wird.
    /// </summary>
    public class ShellPath
    {
        public const string PROVIDER_SEPARATOR = "::";
        public const string DIRECT_PATH_START = @"\\";
        public const string DRIVE_SEPARATOR = ":";
        public const char PATH_SEPARATOR = '\\';

        public static readonly char[] ALLOWED_PATH_SEPARATORS = new char[] { '\\', '/' };

        public string Path { get; private set; }

        public bool IsProviderQualified { get; private set; }
        public bool IsDriveQualified { get; private set; }
        public bool IsDirect { get; private set; }

        public string Provider { get; private set; }
        public string Drive { get; private set; }
        public string Host { get; private set; }
        public string ProviderPath { get; private set; }
        public string[] ProviderPathParts { get; private set; }


        /// <summary>
        /// Parsing moves start past each recognised prefix in turn; for example,
        /// "DNRuntime::R:\rt/g" gives Provider "DNRuntime", Drive "R", segments ["rt","g"] and
        /// ProviderPath "rt\g". Drive, Host and Provider stay null when absent.
        /// </summary>
        public ShellPath(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            Path = path;

            int start = 0;
            int providerSeparatorIndex = path.IndexOf(PROVIDER_SEPARATOR, start);
            IsProviderQualified = providerSeparatorIndex >= 0;
            if (IsProviderQualified)
            {
                Provider = path.Substring(start, providerSeparatorIndex);
                start += providerSeparatorIndex + PROVIDER_SEPARATOR.Length;
            }

            // A path is direct only when "\\" sits exactly at start, right after any provider
            // prefix; a "\\" later in the string does not count.
            int directPathStart = path.IndexOf(DIRECT_PATH_START, start);
            IsDirect = directPathStart == start;
            if (IsDirect)
            {
                start += DIRECT_PATH_START.Length;
                // The host ends at the next '\' only, not '/', and start stays on that separator,
                // which the split below drops. For example, "\\srv\a" gives Host "srv" and
                // segments ["a"].
                int pathSeparatorIndex = path.IndexOf(PATH_SEPARATOR, start);
                if (pathSeparatorIndex >= 0)
                {
                    Host = path.Substring(start, pathSeparatorIndex - start);
                    start = pathSeparatorIndex;
                }
                else
                {
                    Host = path.Substring(start);
                    start = path.Length;
                }
            }
            else
            {
                // Any ':' after the prefix marks a drive, so "R:" alone gives Drive "R" and no
                // segments.
                int driveSeparatorIndex = path.IndexOf(DRIVE_SEPARATOR, start);
                IsDriveQualified = driveSeparatorIndex >= 0;
                if (IsDriveQualified)
                {
                    Drive = path.Substring(start, driveSeparatorIndex - start);
                    start = driveSeparatorIndex + 1;
                }
            }

            if (start < path.Length)
            {
                // RemoveEmptyEntries makes "R:\rt//g\" parse to the same two segments as
                // "R:\rt\g", and ProviderPath rejoins them with single '\' characters.
                ProviderPathParts = path.Substring(start).Split(ALLOWED_PATH_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                ProviderPath = String.Join(new String(PATH_SEPARATOR, 1), ProviderPathParts);
            }
            else
            {
                ProviderPathParts = new string[] { };
                ProviderPath = String.Empty;
            }

        }

        /// <summary>
        /// Rejects an empty provider, host or drive name, and a path with no drive and no segments,
        /// so a direct path needs at least one segment. It also rejects a ProviderPath that still
        /// holds a provider, drive or direct-path marker.
        /// </summary>
        public bool IsSyntaxCorrect
        {
            get
            {
                if (IsProviderQualified && String.IsNullOrEmpty(Provider))
                    return false;

                if (IsDirect && String.IsNullOrEmpty(Host))
                    return false;

                if (IsDriveQualified && String.IsNullOrEmpty(Drive))
                    return false;

                if (!IsDriveQualified && ProviderPathParts.Length == 0)
                    return false;

                if (ProviderPath.Contains(PROVIDER_SEPARATOR) || ProviderPath.Contains(DRIVE_SEPARATOR) || ProviderPath.Contains(DIRECT_PATH_START))
                    return false;

                return true;
            }
        }

        public bool IsValid(bool allowProviderQualified, bool allowDirect)
        {
            if (!IsSyntaxCorrect)
                return false;

            if (!allowProviderQualified && IsProviderQualified)
                return false;

            if (!allowDirect && IsDirect)
                return false;

            return true;
        }

        /// <summary>
        /// A null drive argument matches only paths without a drive, because Drive is null in that
        /// case; direct paths skip the drive comparison.
        /// </summary>
        public bool IsValid(bool allowProviderQualified, bool allowDirect, string drive)
        {
            if (!IsValid(allowProviderQualified, allowDirect))
                return false;

            if (!IsDirect && Drive != drive)
                return false;

            return true;
        }

        /// <summary>
        /// maxDepth bounds the segment count, so maxDepth 3 rejects "R:\a\b\c\d".
        /// </summary>
        public bool IsValid(bool allowProviderQualified, bool allowDirect, string drive, int maxDepth)
        {
            if (!IsValid(allowProviderQualified, allowDirect, drive))
                return false;

            if (ProviderPathParts.Length > maxDepth)
                return false;

            return true;
        }

        public bool IsValid(bool allowProviderQualified, bool allowDirect, int maxDepth)
        {
            if (!IsValid(allowProviderQualified, allowDirect))
                return false;

            if (ProviderPathParts.Length > maxDepth)
                return false;

            return true;
        }

        /// <summary>
        /// With a null root the prefix is rebuilt from the parsed parts; otherwise root is used as
        /// given. The first toLevel segments follow, with '\' only between segments, so for
        /// "\\srv\a\b" BuildPath(null, 1) gives "\\srv\a". A drive prefix is written as "R:" with
        /// the first segment directly after it.
        /// </summary>
        public string BuildPath(String root, int toLevel)
        {
            StringBuilder sb = new StringBuilder();
            if (root == null)
            {
                if (IsProviderQualified)
                {
                    sb.Append(Provider);
                    sb.Append(PROVIDER_SEPARATOR);
                }

                if (IsDriveQualified)
                {
                    sb.Append(Drive);
                    sb.Append(DRIVE_SEPARATOR);
                }
                else if (IsDirect)
                {
                    sb.Append(DIRECT_PATH_START);
                    if (!String.IsNullOrEmpty(Host))
                    {
                        sb.Append(Host);
                        // A host is always followed by '\', which separates it from any segments.
                        sb.Append(PATH_SEPARATOR);
                    }
                }
            }
            else
            {
                sb.Append(root);
            }

            int level = 1;
            foreach (string part in ProviderPathParts)
            {
                if (level > toLevel)
                    break;

                if (level > 1)
                {
                    sb.Append(PATH_SEPARATOR);
                }

                sb.Append(part);
                ++level;
            }

            return sb.ToString();
        }

        /// <summary>
        /// The child is appended directly after a path with no segments, so the original prefix,
        /// for example "X:\" or "X:", is kept as it was typed. A bare "\\host" gets a '\' first.
        /// </summary>
        public ShellPath AppendChild(String name)
        {
            if (ProviderPathParts.Length == 0 && (!IsDirect || Path.EndsWith(new String(PATH_SEPARATOR, 1))))
                return new ShellPath(Path + name);

            // For example, "R:\rt" with "g" gives "R:\rt\g", and "\\srv" with "a" gives "\\srv\a".
            return new ShellPath(Path + PATH_SEPARATOR + name);
        }

        /// <summary>
        /// Returns an empty string, not null, for a path without segments.
        /// </summary>
        public String GetChildName()
        {
            if (ProviderPathParts.Length == 0)
                return "";

            return ProviderPathParts[ProviderPathParts.Length - 1];
        }

        /// <summary>
        /// Throws NotSupportedException when there is no segment to drop; otherwise it rebuilds the
        /// prefix followed by all segments except the last.
        /// </summary>
        public String GetParentPath()
        {
            if (ProviderPathParts.Length == 0)
                throw new NotSupportedException();

            return BuildPath(null, Level - 1);
        }

        public int Level
        {
            get
            {
                return ProviderPathParts.Length;
            }
        }

        /// <summary>
        /// Multi-line diagnostic dump; Drive and the segment array are not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ShellPath");
            sb.AppendLine("------");
            sb.Append("Original Path:     ");
            sb.AppendLine(Path);
            sb.Append("ProviderQualified: ");
            sb.AppendLine(IsProviderQualified.ToString());
            sb.Append("Direct:            ");
            sb.AppendLine(IsDirect.ToString());
            sb.Append("DriveQualified:    ");
            sb.AppendLine(IsDriveQualified.ToString());
            sb.Append("Provider:          ");
            sb.AppendLine(Provider);
            sb.Append("Host:              ");
            sb.AppendLine(Host);
            sb.Append("ProviderPath:      ");
            sb.AppendLine(ProviderPath);

            return sb.ToString();
        }
    }
}
