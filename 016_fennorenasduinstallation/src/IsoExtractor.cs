/*
 * Copies the whole contents of an ISO 9660 image to a folder on disk with DiscUtils, recreating
 * its directory tree depth first. Every directory and file name from the image is joined through
 * CombineWithin. That throws InvalidDataException if the result would resolve outside the folder
 * it is joined to, which stops the extraction.
 */
using DiscUtils;
using DiscUtils.Iso9660;
using System;
using System.IO;

namespace fennoren.asdu.installation
{
    public static class IsoExtractor
    {
        public static void ExtractIso(string isoName, string extractionPath)
        {
            using (var fileStream = File.Open(isoName, FileMode.Open, FileAccess.Read))
            {
                // The two flags ask DiscUtils to read Joliet names and hide ";1" version suffixes,
                // so extracted files get plain names.
                var cdReader = new CDReader(fileStream, true, true);

                ExtractDirectory(cdReader.Root, extractionPath + Path.DirectorySeparatorChar, "");

                cdReader.Dispose();
            }
        }

        public static void ExtractDirectory(DiscDirectoryInfo dir, string rootPath, string pathinIso)
        {
            if (!string.IsNullOrWhiteSpace(pathinIso))
                pathinIso = pathinIso + "\\" + dir.Name;

            // Each directory is created before its subdirectories and files are written into it.
            rootPath = CombineWithin(rootPath, dir.Name);
            AppendDirectory(rootPath);

            foreach (var d in dir.GetDirectories())
            {
                ExtractDirectory(d, rootPath, pathinIso);
            }

            foreach (var file in dir.GetFiles())
            {
                using (Stream input = file.OpenRead())
                {
                    // File.Create overwrites any file already present at that path.
                    using (FileStream output = File.Create(CombineWithin(rootPath, file.Name)))
                    {
                        input.CopyTo(output);
                    }
                }
            }
        }

        private static string CombineWithin(string basePath, string name)
        {
            var combined = basePath + Path.DirectorySeparatorChar + name;
            // Both paths end with a separator before the prefix test, so "C:\out2\" is not
            // accepted as inside "C:\out\". An entry "..\x" under "C:\out\" resolves to "C:\x\"
            // and is rejected. The test ignores case.
            var baseFull = Path.GetFullPath(basePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            var combinedFull = Path.GetFullPath(combined).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            if (!combinedFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Image entry '" + name + "' resolves outside the extraction folder.");
            return combined;
        }

        /// <summary>
        /// If creation fails because of a missing part or an overlong path, the method retries with
        /// the parent path. The requested directory itself is not retried after that.
        /// </summary>
        private static void AppendDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            catch (DirectoryNotFoundException)
            {
                AppendDirectory(Path.GetDirectoryName(path));
            }
            catch (PathTooLongException)
            {
                AppendDirectory(Path.GetDirectoryName(path));
            }
        }
    }
}
