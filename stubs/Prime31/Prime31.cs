// Stand-in for Prime31's Android plug-ins (Etcetera and the Android permissions wrapper): a plain
// device on which the app holds the permissions it asks for, whose photo album is the folder DCIM
// of its storage (the save folder; it has no pictures unless some are put there or saved), and
// whose web view only logs the page it would show.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public sealed class AndroidPermissionsWrapper
{
    static AndroidPermissionsWrapper s_Instance;

    AndroidPermissionsWrapper() { }

    public static AndroidPermissionsWrapper Instance
    {
        get { return s_Instance ?? (s_Instance = new AndroidPermissionsWrapper()); }
    }

    /// <summary>Raised with the asked permissions and, for each one, whether it was granted.</summary>
    public event Action<string[], bool[]> OnRequestPermissionsResultEvent;

    /// <summary>Whether the app holds the permission: it does.</summary>
    public bool CheckSelfPermission(string permission) { return true; }

    /// <summary>No rationale is needed for a permission that is held.</summary>
    public bool ShouldShowRequestPermissionRationale(string permission) { return false; }

    /// <summary>Asks for the permissions; the answer (all granted) comes at once through the event.</summary>
    public void RequestPermissions(string[] permissions)
    {
        string[] asked = permissions == null ? new string[0] : (string[])permissions.Clone();
        Debug.Log("AndroidPermissionsWrapper: request " + string.Join(", ", asked) + " -> granted");
        bool[] grants = new bool[asked.Length];
        for (int i = 0; i < grants.Length; i++) grants[i] = true;
        if (OnRequestPermissionsResultEvent != null) OnRequestPermissionsResultEvent(asked, grants);
    }
}

public static class EtceteraAndroid
{
    /// <summary>Opens the album chooser: the newest picture of the album is picked and the
    /// manager reports its file; an empty album closes the chooser without a pick, reported as
    /// cancelled.</summary>
    public static void promptForPictureFromAlbum(string name)
    {
        string album = Path.Combine(Application.persistentDataPath, "DCIM");
        string[] pictures = Directory.Exists(album)
            ? Directory.GetFiles(album).Where(f => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
                .OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f, StringComparer.Ordinal).ToArray()
            : new string[0];
        if (pictures.Length == 0)
        {
            Debug.Log("EtceteraAndroid: album chooser for '" + name + "' -> no pictures, cancelled");
            EtceteraAndroidManager.AlbumChooserCancelled();
            return;
        }
        Debug.Log("EtceteraAndroid: album chooser for '" + name + "' -> " + pictures[pictures.Length - 1]);
        EtceteraAndroidManager.AlbumChooserSucceeded(pictures[pictures.Length - 1]);
    }

    /// <summary>Adds the picture to the album as a new file named after the title (title_1,
    /// title_2... once taken); false if there is no such picture.</summary>
    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        if (string.IsNullOrEmpty(pathToPhoto) || !File.Exists(pathToPhoto))
        {
            Debug.LogError("EtceteraAndroid: saveImageToGallery: no file at " + pathToPhoto);
            return false;
        }
        string album = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "DCIM")).FullName;
        string target = Path.Combine(album, title + Path.GetExtension(pathToPhoto));
        for (int n = 1; File.Exists(target); n++) target = Path.Combine(album, title + "_" + n + Path.GetExtension(pathToPhoto));
        File.Copy(pathToPhoto, target);
        Debug.Log("EtceteraAndroid: saved to the album as " + Path.GetFileName(target));
        return true;
    }

    /// <summary>Would show the page in an in-app web view; there is no network, so it is logged.</summary>
    public static void showWebView(string url)
    {
        Debug.Log("EtceteraAndroid: web view " + url);
    }

    /// <summary>The image file as a texture named after it (a file that is no readable PNG gives
    /// a small blank one), or null if there is no such file.</summary>
    public static Texture2D textureFromFileAtPath(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
        {
            Debug.LogError("EtceteraAndroid: textureFromFileAtPath: no file at " + filePath);
            return null;
        }
        Texture2D texture = Texture2D.FromImage(File.ReadAllBytes(filePath));
        texture.name = Path.GetFileNameWithoutExtension(filePath);
        return texture;
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> albumChooserSucceededEvent;

    public static event Action albumChooserCancelledEvent;

    internal static void AlbumChooserSucceeded(string imagePath)
    {
        if (albumChooserSucceededEvent != null) albumChooserSucceededEvent(imagePath);
    }

    internal static void AlbumChooserCancelled()
    {
        if (albumChooserCancelledEvent != null) albumChooserCancelledEvent();
    }
}
