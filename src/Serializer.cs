/*
 * Converts any serializable object to a Base64 string with BinaryFormatter and back, so records
 * fit the level manager's string slots. Each call closes its memory stream in a finally block,
 * even when formatting throws. DeserializeObject casts to T, so a string written for another type
 * fails the cast.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class Serializer
{
    public static string SerializeObject<T>(T objectToSerialize)
    {
        BinaryFormatter serializer = new BinaryFormatter();
        MemoryStream memoryStream = new MemoryStream();
        try
        {
            serializer.Serialize(memoryStream, objectToSerialize);
            memoryStream.Position = 0;
            return System.Convert.ToBase64String(memoryStream.ToArray());
        }
        finally
        {
            memoryStream.Close();
        }
    }

    public static T DeserializeObject<T>(string str)
    {
        BinaryFormatter deserializer = new BinaryFormatter();
        byte[] b = System.Convert.FromBase64String(str);
        MemoryStream memoryStream = new MemoryStream(b);
        try
        {
            return (T)deserializer.Deserialize(memoryStream);
        }
        finally
        {
            memoryStream.Close();
        }
    }
}
