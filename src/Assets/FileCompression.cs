/*
 * Extracts one folder from a zip archive into a directory under Unity's persistent data path and
 * returns the extracted folder's path. The archive path is first turned from a file URL into a
 * plain path, then the archive is read one entry at a time, and only files whose directory matches
 * the requested folder are written out. On any exception it logs the message and returns null.
 */
using UnityEngine;
using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

public static class FileCompression
{
    public static void ExtractFileFromArchive(string Archive, string DestinationPath)
    {
    }

    public static string ExtractFolderFromArchive(string ArchivePath, string FolderToExtract, string DestinationDirectory)
    {
        string ArchiveFileName;
        string archive = "";
        
        if (ArchivePath.Contains("file:///"))
        {
             archive = ArchivePath.Replace("file://", String.Empty);
        }
        else
        {
            archive = ArchivePath;
        }
        
        // URL-encoded spaces must be decoded, or File.OpenRead below would look for a path
        // containing "%20".
        if (archive.Contains("%20"))
        {
            archive = archive.Replace("%20", " "); 
        }

        if (ArchivePath.Contains("/"))
        {
           ArchiveFileName = archive.Substring(archive.LastIndexOf("/") + 1);
      
        }
        else
        {
            ArchiveFileName = archive.Substring(archive.LastIndexOf("\\") + 1);
        }
        
        // Joined without a separator, so DestinationDirectory has to start with one and should end
        // with one, because entry directories are appended to it directly.
        string output = Application.persistentDataPath + DestinationDirectory;

        try
        {
            using (ZipInputStream stream = new ZipInputStream(File.OpenRead(archive)))
            {
                if (!Directory.Exists(output))
                {
                    Directory.CreateDirectory(output);
                }

                ZipEntry entry;

                // ZipInputStream is sequential: GetNextEntry moves to the next entry, and Read
                // then returns only that entry's data.
                while ((entry = stream.GetNextEntry()) != null)
                {
                    string directoryName = Path.GetDirectoryName(entry.Name);

                    Debug.Log("directory: " + directoryName);

                    string directory = output + directoryName;

                    // Only an exact directory match is extracted. With FolderToExtract "Docs",
                    // "Docs/a.txt" is written, while "Docs/sub/b.txt" and root-level files are
                    // skipped.
                    if (directoryName.Length>0 && directoryName == FolderToExtract)
                    {
                        Debug.Log("creating directory: " + directory);
                        Directory.CreateDirectory(directory);
                    }
                    else
                    {
                        continue;
                    }

                    string fileName = Path.GetFileName(entry.Name);

                    string filePath = output + directoryName + "/" + fileName;
                    
                    Debug.Log("extracting: " + filePath);

                    // Directory entries have an empty file name and need no file of their own.
                    if (fileName != String.Empty)
                    {
                        using (FileStream streamWriter = File.Create(filePath))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            // Copies the current entry in 2048-byte chunks until Read returns 0,
                            // which marks the end of that entry.
                            while (true)
                            {
                                size = stream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // A trailing "/" is added so callers can append file names directly.
                return output + FolderToExtract +"/";
            }
        }
        catch (Exception ex)
        {
            // Callers must treat null as failure.
            Debug.Log("Exception: " + ex.Message);
            return null;
        }
    }
}
