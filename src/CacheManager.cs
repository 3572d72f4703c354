using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using System.Security.Cryptography;

public class CacheManager : MonoBehaviour {

    private static CacheManager instance;
    public static CacheManager Instance {
        get {
            if(instance == null) {
                var go = new GameObject("CacheManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<CacheManager>();
            }
            return instance;
        }
    }


    public IEnumerator LoadTexture2D(string url, Action<Texture2D> callback) {
        var path = Path.Combine(GetFolderPath(), Hash(url));
        if(File.Exists(path)) {
            yield return Download("file://" + path, callback);
        } else {
            yield return DownloadAndSave(url, path, callback);
        }
    }

    /// <summary>
    /// On error the message is logged and the callback is never called.
    /// </summary>
    IEnumerator Download(string url, Action<Texture2D> callback) {
        var www = new WWW(url);
        yield return www;
        if(!string.IsNullOrEmpty(www.error)) {
            Debug.LogError(www.error);
            yield break;
        }

        if(callback != null) {
            callback(www.texture);
        }
    }

    IEnumerator DownloadAndSave(string url, string path, Action<Texture2D> callback) {
        var www = new WWW(url);
        yield return www;
        if(!string.IsNullOrEmpty(www.error)) {
            Debug.LogError(www.error);
            yield break;
        }

        // The bytes are saved before the callback runs, replacing any existing file.
        File.WriteAllBytes(path, www.bytes);

        if(callback != null) {
            callback(www.texture);
        }
    }

    string GetFolderPath() {
        var folderPath = Path.Combine(Application.persistentDataPath, "cache");
        if(!Directory.Exists(folderPath)) {
            Directory.CreateDirectory(folderPath);
        }
        return folderPath;
    }

    /// <summary>
    /// Produces 32 lowercase hex characters, two per hash byte.
    /// </summary>
    string Hash(string s) {
        MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(s));
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for(int i = 0; i < hash.Length; i++) {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
