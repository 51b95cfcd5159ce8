// Stand-in for Easy Save 2's file store, writer and reader (plug-in not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// One plain binary file per key under Application.persistentDataPath; a '/' in a key makes a folder.
public static class ES2
{
    public static bool Exists(string identifier)
    {
        return File.Exists(FilePath(identifier));
    }

    public static void Save<T>(T data, string identifier)
    {
        using (ES2Writer writer = ES2Writer.Create(identifier, null))
        {
            writer.Write(data);
            writer.Save(false);
        }
    }

    public static T Load<T>(string identifier)
    {
        using (ES2Reader reader = ES2Reader.Create(identifier, null))
        {
            return reader.Read<T>();
        }
    }

    public static List<T> LoadList<T>(string identifier)
    {
        using (ES2Reader reader = ES2Reader.Create(identifier, null))
        {
            return reader.ReadList<T>();
        }
    }

    public static void Delete(string identifier)
    {
        string path = FilePath(identifier);
        if (File.Exists(path)) File.Delete(path);
    }

    internal static string FilePath(string identifier)
    {
        return Path.Combine(Application.persistentDataPath, identifier);
    }
}

// The game builds one and hands it to Create; the files are the same with or without it.
public class ES2Settings
{
}

// Values are written one after the other, each by its ES2Type from ES2TypeManager.types; Save puts them in the file.
public class ES2Writer : IDisposable
{
    public BinaryWriter writer;
    readonly string path;
    readonly MemoryStream stream;

    ES2Writer(string path)
    {
        this.path = path;
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public static ES2Writer Create(string identifier, ES2Settings settings)
    {
        return new ES2Writer(ES2.FilePath(identifier));
    }

    public void Write<T>(T param)
    {
        WriteObject(typeof(T), param);
    }

    public void Write<T>(T[] param)
    {
        WriteObject(typeof(T[]), param);
    }

    // Writes the file, replacing what was there (no tags here, so there is nothing to check).
    public void Save(bool checkTags)
    {
        writer.Flush();
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.WriteAllBytes(path, stream.ToArray());
    }

    public void Dispose()
    {
        writer.Close();
    }

    // Arrays and lists are a count then each element.
    void WriteObject(Type type, object data)
    {
        ES2Type es2Type = ES2TypeManager.GetES2Type(type);
        if (es2Type != null)
        {
            es2Type.Write(data, this);
            return;
        }
        Type elementType = ES2TypeManager.GetElementType(type);
        if (elementType == null) throw new NotSupportedException("ES2: no ES2Type for " + type);
        IList items = (IList)data;
        writer.Write(items.Count);
        foreach (object item in items) WriteObject(elementType, item);
    }
}

// Reads the values of a file in the order they were written.
public class ES2Reader : IDisposable
{
    public BinaryReader reader;

    ES2Reader(string path)
    {
        reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)));
    }

    public static ES2Reader Create(string identifier, ES2Settings settings)
    {
        return new ES2Reader(ES2.FilePath(identifier));
    }

    public T Read<T>()
    {
        return (T)ReadObject(typeof(T));
    }

    public T[] ReadArray<T>()
    {
        return (T[])ReadObject(typeof(T[]));
    }

    public List<T> ReadList<T>()
    {
        return (List<T>)ReadObject(typeof(List<T>));
    }

    public void Dispose()
    {
        reader.Close();
    }

    object ReadObject(Type type)
    {
        ES2Type es2Type = ES2TypeManager.GetES2Type(type);
        if (es2Type != null)
        {
            object value = es2Type.Read(this);
            return type.IsEnum ? Enum.ToObject(type, value) : value;
        }
        Type elementType = ES2TypeManager.GetElementType(type);
        if (elementType == null) throw new NotSupportedException("ES2: no ES2Type for " + type);
        int count = reader.ReadInt32();
        if (type.IsArray)
        {
            Array array = Array.CreateInstance(elementType, count);
            for (int i = 0; i < count; i++) array.SetValue(ReadObject(elementType), i);
            return array;
        }
        IList list = (IList)Activator.CreateInstance(type);
        for (int i = 0; i < count; i++) list.Add(ReadObject(elementType));
        return list;
    }
}

// Writes and reads one type.
public abstract class ES2Type
{
    public Type type;
    public byte key;

    public ES2Type(Type type)
    {
        this.type = type;
    }

    public abstract void Write(object data, ES2Writer writer);
    public abstract object Read(ES2Reader reader);
}

public static class ES2TypeManager
{
    // Filled by ES2Init (placed in every level).
    public static Dictionary<Type, ES2Type> types;

    // The type's own ES2Type; an enum uses the one kept under System.Enum.
    internal static ES2Type GetES2Type(Type type)
    {
        ES2Type es2Type;
        if (types.TryGetValue(type, out es2Type)) return es2Type;
        if (type.IsEnum && types.TryGetValue(typeof(Enum), out es2Type)) return es2Type;
        return null;
    }

    // The element type of an array or List<T>, else null.
    internal static Type GetElementType(Type type)
    {
        if (type.IsArray) return type.GetElementType();
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
        return null;
    }
}
