/*
 * Static helpers that wrap System.IO file calls, BinaryFormatter serialization to a file or from a
 * byte array, and URL builders for Unity data folders. I/O exceptions pass through uncaught, while
 * serialization failures are logged and rethrown.
 */
#region using system
using System.IO;
#endregion

#region using unity
using UnityEngine;
#endregion

#region using system.runtime
using System.Runtime.Serialization.Formatters.Binary;
#endregion

public class FileManager {
    public static bool Exists(string filePath) {
        return File.Exists(filePath);
    }
    public static void Delete(string filePath) {
        File.Delete(filePath);
    }

    public static void Save(string filePath, byte[] bytes) {
        File.WriteAllBytes(filePath, bytes);
    }

    public static byte[] Load(string filePath) {
        return File.ReadAllBytes(filePath);
    }


    /// <summary>
    /// FileMode.Create truncates an existing file before writing. The finally block closes the
    /// stream whether serializing succeeds or throws.
    /// </summary>
    public static void Serialize<T>(T obj, string filePath) {
        FileStream fs = new FileStream(filePath, FileMode.Create);
        BinaryFormatter bf = new BinaryFormatter();
        try {
            bf.Serialize(fs, obj);
        } catch(System.Runtime.Serialization.SerializationException e) {
            Debug.LogError("Failed to serialize. Reason: " + e.Message);
            throw;
        } finally {
            fs.Close();
        }
    }

    /// <summary>
    /// Throws if the file is missing, and a cast to the wrong T throws an InvalidCastException that
    /// is not caught here.
    /// </summary>
    public static T Deserialize<T>(string filePath) {
        T obj;
        FileStream fs = new FileStream(filePath, FileMode.Open);
        try {
            BinaryFormatter bf = new BinaryFormatter();
            obj = (T)bf.Deserialize(fs);
        } catch(System.Runtime.Serialization.SerializationException e) {
            Debug.LogError("Failed to deserialize. Reason: " + e.Message);
            throw;
        } finally {
            fs.Close();
        }
        return obj;
    }

    public static T Deserialize<T>(byte[] bites) {
        T obj;
        Stream stream = new MemoryStream(bites);
        try {
            BinaryFormatter bf = new BinaryFormatter();
            obj = (T)bf.Deserialize(stream);
        } catch(System.Runtime.Serialization.SerializationException e) {
            Debug.LogError("Failed to deserialize. Reason: " + e.Message);
            throw;
        } finally {
            stream.Close();
        }
        return obj;
    }

    /// <summary>
    /// Builds the Android jar URL for the assets folder inside the application package.
    /// </summary>
    public static string GetStreamingAssetsPath() {
        return "jar:file://" + Application.dataPath + "!/assets";
    }

    public static string GetPersistentDataPathPath() {
        return @"file:///" + Application.persistentDataPath;
    }
}
