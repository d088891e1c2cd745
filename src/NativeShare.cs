/*
 * Shares an image file through an Android send intent, either from a path as given or after
 * writing a texture as a timestamped PNG into persistent storage.
 */
using System;
using System.IO;
using UnityEngine;

public class NativeShare
{
    public static void GIF(string path)
    {
        ShareImageAndroid(path);
    }

    public static void ShareImage(Texture2D texture)
    {
        // The name has one-second resolution, so two shares within a second use the same path; the
        // delete clears any earlier file, and File.Delete does not throw when none exists.
        var filePath = Path.Combine(Application.persistentDataPath, "screenshot-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");
        File.Delete(filePath);
        File.WriteAllBytes(filePath, texture.EncodeToPNG());

        ShareImageAndroid(filePath);
    }

    private static void ShareImageAndroid(string path)
    {
        var share = new AndroidJavaClass("android.content.Intent");
        var intent = new AndroidJavaObject("android.content.Intent");
        intent.Call<AndroidJavaObject>("setAction", share.GetStatic<string>("ACTION_SEND"));

        var file = new AndroidJavaClass("android.net.Uri");
        var fileObject = new AndroidJavaObject("java.io.File", path);
        // Made readable by all apps, not only the owner, so the receiving app can open it through
        // the file URI.
        fileObject.Call<bool>("setReadable", true, false);
        var fileUri = file.CallStatic<AndroidJavaObject>("fromFile", fileObject);

        intent.Call<AndroidJavaObject>("addFlags", share.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
        intent.Call<AndroidJavaObject>("putExtra", share.GetStatic<string>("EXTRA_STREAM"), fileUri);
        intent.Call<AndroidJavaObject>("putExtra", share.GetStatic<string>("EXTRA_TEXT"), "Beat my score!");
        intent.Call<AndroidJavaObject>("setType", "image/*");

        var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        // Launched from the Unity player's current activity with an image MIME type, a stream
        // extra and a fixed text extra.
        currentActivity.Call("startActivity", intent);
    }
}
