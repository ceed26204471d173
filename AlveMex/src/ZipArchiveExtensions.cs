/*
 * Extension methods that unpack a ZipArchive into a folder and pack a folder tree into an archive.
 * ExtractTo normalizes each entry's separators and rejects any entry that resolves outside the
 * destination. It creates each parent folder once and writes file entries, while entries without a
 * file name only create folders. AddDirectoryToArchive walks subfolders before files and names
 * each entry by its path relative to the starting folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

internal static class ZipArchiveExtensions
{
    public static void ExtractTo(this ZipArchive archive, String destination)
    {
        Directory.CreateDirectory(destination);

        var createdDirectories = new List<String>();
        var separator = Path.DirectorySeparatorChar;

        // The root gets a trailing separator so that a sibling folder such as /out2 fails the
        // prefix check for /out.
        var destinationRoot = Path.GetFullPath(destination);
        if (destinationRoot.EndsWith(separator.ToString(), StringComparison.Ordinal) == false)
        {
            destinationRoot += separator;
        }

        foreach (var entry in archive.Entries)
        {
            var entryPath = entry.FullName.Replace('/', separator).Replace('\\', separator);

            var targetPath = Path.GetFullPath(Path.Combine(destination, entryPath));
            // The second test admits a path equal to the root without its separator, such as an
            // entry "." that resolves to the destination itself.
            if (targetPath.StartsWith(destinationRoot, StringComparison.Ordinal) == false
                && String.Equals(targetPath + separator, destinationRoot, StringComparison.Ordinal) == false)
            {
                throw new IOException("Entry '" + entry.FullName + "' is outside the target directory.");
            }
            var fileName = Path.GetFileName(entryPath);
            var directoryName = Path.GetDirectoryName(entryPath);

            String targetDirectory;
            if (String.IsNullOrEmpty(directoryName) == false)
            {
                targetDirectory = Path.Combine(destination, directoryName);
                // The list is keyed by the entry's relative folder text, so one folder spelled two
                // ways is created twice, which CreateDirectory tolerates.
                if (createdDirectories.Contains(directoryName) == false)
                {
                    targetDirectory = Path.Combine(destination, directoryName);
                    Directory.CreateDirectory(targetDirectory);
                    createdDirectories.Add(directoryName);
                }
            }
            else
            {
                targetDirectory = destination;
            }

            if (String.IsNullOrEmpty(fileName) == false)
            {
                // File.Create overwrites any existing file of that name.
                using (var output = File.Create(Path.Combine(targetDirectory, fileName)))
                    using (var input = entry.Open())
                    {
                        input.CopyTo(output);
                    }
            }
        }
    }
    /// <summary>
    /// The starting directory serves as both the base for entry names and the first folder walked.
    /// </summary>
    public static void AddDirectoryToArchive(this ZipArchive archive, String directory) => archive.AddDirectoryRecursive(directory, directory);
    private static void AddDirectoryRecursive(this ZipArchive archive, String root, String directory)
    {
        foreach (var subDirectory in Directory.GetDirectories(directory))
        {
            archive.AddDirectoryRecursive(root, subDirectory);
        }
        foreach (var file in Directory.GetFiles(directory))
        {
            archive.AddFile(root, file);
        }
    }
    private static void AddFile(this ZipArchive archive, String root, String file)
    {
        // Only the leading root is removed, so a path that repeats the root text keeps it further
        // on.
        var entryName = file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar);
        // For root /data and file /data/a/b.txt the entry is named a/b.txt; empty folders add no
        // entry because only files are written.
        archive.CreateEntryFromFile(file, entryName);
    }
}
