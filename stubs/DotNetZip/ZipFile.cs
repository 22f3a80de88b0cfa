// Stand-in for DotNetZip as bundled in A* Pathfinding (Pathfinding.Ionic.Zip): lists a zip's entries through System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Pathfinding.Ionic.Zip
{
    public class ZipException : Exception
    {
        public ZipException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Holds only the entry's path; DotNetZip's ZipEntry also carries sizes, dates and ways to
    /// extract the data.
    /// </summary>
    public class ZipEntry
    {
        public string FileName { get; internal set; }
    }

    public class ZipFile : IDisposable
    {
        public ICollection<ZipEntry> Entries { get; } = new List<ZipEntry>();

        public static ZipFile Read(string fileName)
        {
            try
            {
                ZipFile zip = new ZipFile();
                using (ZipArchive archive = new ZipArchive(File.OpenRead(fileName), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in archive.Entries)
                    {
                        zip.Entries.Add(new ZipEntry { FileName = e.FullName });
                    }
                }
                return zip;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                throw new ZipException("Cannot read " + fileName, e);
            }
        }

        // Read has closed the archive already: nothing is left open.
        public void Dispose()
        {
        }
    }
}
