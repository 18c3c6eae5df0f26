/*
 * Builds a zip with files in two folders and a subfolder, extracts one folder through
 * FileCompression.ExtractFolderFromArchive and checks what lands under the App's data path; only
 * that folder's direct files arrive, and a missing archive gives null.
 */
using System.IO.Compression;

namespace Configurator.Tests;

/// <summary>
/// FileCompression: one folder of a zip archive extracted into the data folder.
/// </summary>
public class FileCompressionTests
{
    [Fact]
    public void ExtractFolderTakesOnlyThatFolderOfTheArchive()
    {
        App app = new App();
        // The space in the name makes the file URL below need %20.
        string archive = Path.Combine(Directory.CreateTempSubdirectory("configurator").FullName, "data set.zip");
        using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
        {
            foreach (string entry in new[] { "images/a.png", "images/b.png", "images/old/c.png", "texts/d.txt" })
            {
                using StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open());
                writer.Write("content of " + entry);
            }
        }

        // the archive given as a file URL, its space written %20
        string folder = FileCompression.ExtractFolderFromArchive("file://" + archive.Replace(" ", "%20"), "images", "/Extracted/");
        // The target argument is relative to the data path App sets through
        // UNITY_PERSISTENT_DATA_PATH.
        string output = app.DataPath + "/Extracted/";
        Assert.Equal(output + "images/", folder);
        // images/old/c.png and texts/d.txt are not extracted.
        Assert.Equal(new[] { "a.png", "b.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal("content of images/b.png", File.ReadAllText(folder + "b.png"));
        Assert.Equal(new[] { folder.TrimEnd('/') }, Directory.GetDirectories(output));
        Assert.Empty(Directory.GetDirectories(folder));

        Assert.Null(FileCompression.ExtractFolderFromArchive(archive + ".missing", "images", "/Extracted/"));
    }
}
