/*
 * Small shared helpers: number lists of the data tables ("1,3,5"), layer changes of a whole
 * model, the BinaryFormatter files of StreamingAssets (stars, camera locations, triggers) and a
 * CRC-32 of a text. IxtaLio.ToolKit is the same class under the name one caller uses.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

public class ToolKit
{
    // Null for an empty text, so callers can tell "no list" apart.
    public static int[] SplitStringToInts(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        string[] parts = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            values[i] = int.Parse(parts[i].Trim());
        }
        return values;
    }

    public static void ChangeLayers(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            ChangeLayers(child.gameObject, layer);
        }
    }

    public static void saveFile(object obj, string fileName)
    {
        using (FileStream stream = new FileStream(Path.Combine(Application.streamingAssetsPath, fileName), FileMode.Create))
        {
            new BinaryFormatter().Serialize(stream, obj);
        }
    }

    // Null when the file is missing or unreadable.
    public static object ObjectUnSerializableByFile(string fileName)
    {
        string path = Path.Combine(Application.streamingAssetsPath, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(fileName + ": " + e.Message);
            return null;
        }
    }

    public static int crcCode(string text)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in Encoding.UTF8.GetBytes(text))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        }
        return (int)~crc;
    }
}

namespace IxtaLio { public class ToolKit : global::ToolKit { } }
