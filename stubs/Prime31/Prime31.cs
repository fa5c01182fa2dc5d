// Stand-in for Prime31's Android plug-ins (Etcetera and the Android permissions wrapper): a plain
// device on which the app holds the permissions it asks for, whose photo album has no pictures,
// and whose web view only logs the page it would show.
using System;
using System.IO;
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
    /// <summary>Opens the album chooser. The album is empty, so the chooser is closed without a
    /// pick and the manager reports it cancelled.</summary>
    public static void promptForPictureFromAlbum(string name)
    {
        Debug.Log("EtceteraAndroid: album chooser for '" + name + "' -> no pictures, cancelled");
        EtceteraAndroidManager.AlbumChooserCancelled();
    }

    /// <summary>Would show the page in an in-app web view; there is no network, so it is logged.</summary>
    public static void showWebView(string url)
    {
        Debug.Log("EtceteraAndroid: web view " + url);
    }

    /// <summary>A texture named after the image file, or null if there is no such file.</summary>
    public static Texture2D textureFromFileAtPath(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
        {
            Debug.LogError("EtceteraAndroid: textureFromFileAtPath: no file at " + filePath);
            return null;
        }
        return new Texture2D { name = Path.GetFileNameWithoutExtension(filePath) };
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> albumChooserSucceededEvent;

    public static event Action albumChooserCancelledEvent;

    internal static void AlbumChooserCancelled()
    {
        if (albumChooserCancelledEvent != null) albumChooserCancelledEvent();
    }
}
