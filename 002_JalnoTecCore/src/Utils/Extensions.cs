/*
 * Extension helpers for string dictionaries and zip archives. ToParameters joins entries into
 * "key=value" pairs separated by '&' with no encoding, and an empty dictionary gives "".
 * AddOrUpdate sets a key whether or not it already exists. ExtractToDirectory with overwrite false
 * hands off to the framework's extraction. With overwrite true, it checks that each entry's
 * resolved path stays inside the destination, creates folders as needed and replaces existing
 * files.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;
using System;

namespace JalnoTec.Core.Utils
{
    public static class Extensions
    {
        public static string ToParameters(this Dictionary<string, string> dict)
        {
            // Order follows the dictionary's enumeration; keys or values holding '&' or '=' are
            // not escaped.
            return string.Join("&", dict.Select(kvp =>
                                                string.Format("{0}={1}", kvp.Key, kvp.Value)));
        }

        public static void AddOrUpdate(this Dictionary<string, string> dict, string key, string value)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }

        public static void ExtractToDirectory(this ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            // This path uses the framework's own extraction, which does not replace files that
            // already exist.
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }

            DirectoryInfo di = Directory.CreateDirectory(destinationDirectoryName);
            // Ends with a separator, so a sibling folder whose name starts with this one's name
            // doesn't pass the check below.
            string destinationDirectoryFullPath = Path.TrimEndingDirectorySeparator(di.FullName) + Path.DirectorySeparatorChar;

            foreach (ZipArchiveEntry file in archive.Entries)
            {
                // GetFullPath resolves ".." segments, so an entry named "../x.txt" lands outside
                // the destination and fails the check below.
                string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, file.FullName));

                if (!completeFileName.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    // Entries already extracted before the failing one stay on disk.
                    throw new IOException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
                }

                if (file.Name == "")
                {// Assuming Empty for Directory
                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                    continue;
                }
                // An archive may hold a file without an entry for its folder.
                Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                // The true argument replaces any existing file at the same path.
                file.ExtractToFile(completeFileName, true);
            }
        }
    }
}
