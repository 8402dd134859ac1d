using System.IO;

/// <summary>
/// The phone's gallery: a saved photo is copied into the album of that name under the user's
/// Pictures folder.
/// </summary>
public static class SavePhotSDKInterface
{
    public static void SavePhoto(string path, string album)
    {
        string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures, System.Environment.SpecialFolderOption.Create), album);
        Directory.CreateDirectory(folder);
        File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
    }
}
