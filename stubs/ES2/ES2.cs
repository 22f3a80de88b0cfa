// Stand-in for Easy Save 2 (ES2): values written in order to a binary file under Application.persistentDataPath, read back in the same order.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ES2
{
    internal static string PathOf(string identifier)
    {
        return Path.IsPathRooted(identifier) ? identifier : Path.Combine(Application.persistentDataPath, identifier);
    }

    public static bool Exists(string identifier)
    {
        return File.Exists(PathOf(identifier));
    }

    public static void Delete(string identifier)
    {
        File.Delete(PathOf(identifier));
    }
}

public class ES2Writer : IDisposable
{
    readonly string mPath;
    readonly List<object> mValues = new List<object>();

    ES2Writer(string path)
    {
        mPath = path;
    }

    public static ES2Writer Create(string identifier)
    {
        return new ES2Writer(ES2.PathOf(identifier));
    }

    public void Write<T>(T param)
    {
        mValues.Add(param == null && typeof(T) == typeof(string) ? "" : (object)param);
    }

    public void Save(bool checkForOverwrite)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mPath)));
        using (BinaryWriter w = new BinaryWriter(File.Create(mPath)))
        {
            foreach (object v in mValues)
            {
                switch (v)
                {
                    case string s: w.Write(s); break;
                    case bool b: w.Write(b); break;
                    case float f: w.Write(f); break;
                    case double d: w.Write(d); break;
                    // Anything other than string, bool, float or double is stored through
                    // Convert.ToInt64, so a type that cannot convert throws here, whereas Easy
                    // Save 2 also saves types such as Vector3.
                    default: w.Write(Convert.ToInt64(v)); break;
                }
            }
        }
    }

    public void Dispose()
    {
    }
}

public class ES2Reader : IDisposable
{
    readonly BinaryReader mReader;

    ES2Reader(string path)
    {
        mReader = new BinaryReader(File.OpenRead(path));
    }

    public static ES2Reader Create(string identifier)
    {
        return new ES2Reader(ES2.PathOf(identifier));
    }

    public T Read<T>()
    {
        Type t = typeof(T);
        object v;
        if (t == typeof(string)) v = mReader.ReadString();
        else if (t == typeof(bool)) v = mReader.ReadBoolean();
        else if (t == typeof(float)) v = mReader.ReadSingle();
        else if (t == typeof(double)) v = mReader.ReadDouble();
        else if (t.IsEnum) v = Enum.ToObject(t, mReader.ReadInt64());
        else v = Convert.ChangeType(mReader.ReadInt64(), t);
        return (T)v;
    }

    public void Dispose()
    {
        mReader.Dispose();
    }
}
