/*
 * Holds the protos read from XML, keyed by proto name, in one dictionary per category. LoadAll
 * opens Application.dataPath as a zip archive. For each entry under assets/Proto plus a category
 * folder, it fetches the matching file from the streaming assets Proto folder through WWW,
 * deserializes it with a cached XmlSerializer and stores it. GetProtos maps a proto type to its
 * dictionary, and GetProto looks up a single name, returning null with a warning when either is
 * missing. Separate helpers write sample XML and accumulate load timings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

using Pathfinding.Ionic.Zip;

[Serializable]
public class CGameDB
{
    /// <summary>
    /// A later file with the same Name overwrites the earlier entry; see LoadFileInternal.
    /// </summary>
    public Dictionary<string, CAbilityProto> AbilityProtos = new Dictionary<string, CAbilityProto>();
    public Dictionary<string, CEntityProto> EntityProtos = new Dictionary<string, CEntityProto>();
    public Dictionary<string, CMapProto> MapProtos = new Dictionary<string, CMapProto>();
    public Dictionary<string, CLootTableProto> LootTableProtos = new Dictionary<string, CLootTableProto>();

    /// <summary>
    /// One XmlSerializer per type, built on first use and reused for every later file of that type.
    /// </summary>
    private Dictionary <System.Type, XmlSerializer> mSerializerMap = new Dictionary<System.Type, XmlSerializer>();

    private string mDataPath;

    public CGameDB(string dataPath)
    {
        // mDataPath is the Proto folder under Application.streamingAssetsPath, whatever dataPath
        // is passed.
        mDataPath = Application.streamingAssetsPath + "/Proto";
    }

    private XmlSerializer GetOrCreateSerializer(System.Type type)
    {
        XmlSerializer serializer;
        if (!mSerializerMap.TryGetValue(type, out serializer))
        {
            serializer = new XmlSerializer(type);
            mSerializerMap[type] = serializer;
        }
        return serializer;
    }

    public bool Init()
    {
        // Returns false only when reading the archive throws a ZipException.
        return LoadAll();
    }

    // samples
    public void WriteAbilitySample()
    {
        // Builds an ability proto with one sound entry and one target finder limited to Air, so
        // the written template shows those nested elements.
        CAbilityProto proto = new CAbilityProto();
        
        CAbilitySoundInfo soundInfo = new CAbilitySoundInfo();
        soundInfo.AbilityState = eAbilityState.Executing;
        soundInfo.StatePhase = eAbilityStatePhase.Begin;
        
        proto.AbilitySounds.Add(soundInfo);
        
        CTargetFinderProto targetFinderProto = new CTargetFinderProto();
        targetFinderProto.ValidTargetMoveTypes.Add(eEntityMoveType.Air);
        proto.TargetFinders.Add(targetFinderProto);
        
        WriteSample<CAbilityProto>(proto, "AbilityTemplate.xml");
    }

    public void WriteSample<T>(T sample, string filename)
    {
        XmlSerializer serializer = GetOrCreateSerializer(typeof(T));

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.OmitXmlDeclaration = true;
        // With CloseOutput set, closing the XmlWriter also closes the StreamWriter it wraps.
        settings.CloseOutput = true;
        settings.Indent = true;
        settings.IndentChars = "   ";

        // The path is cut at the first occurrence of Assets in mDataPath and the file name is
        // appended directly. For example, /proj/Assets/StreamingAssets/Proto plus
        // AbilityTemplate.xml becomes /proj/AbilityTemplate.xml, so mDataPath must contain Assets.
        string path = mDataPath;
        int index = path.IndexOf("Assets");
        path = path.Remove(index, path.Length - index);
        path += filename;

        XmlWriter writer = XmlWriter.Create(new StreamWriter(path), settings);
        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
        ns.Add("EG", "http://www.w3.org/2001/XMLSchema-instance");

        serializer.Serialize(writer, sample, ns);
        writer.Close();
    }

    /// <summary>
    /// Accumulated seconds per sample name, summed over StartPerfTimer and EndPerfTimer pairs.
    /// </summary>
    Dictionary<string, float> mPerfNumbers = new Dictionary<string, float>();
    float mLastProfileSampleStartTime;
    string mLastProfileSampleName;

    /// <summary>
    /// Only one sample is open at a time: a nested start overwrites the name and the start time.
    /// </summary>
    private void StartPerfTimer(string name)
    {
        if (!mPerfNumbers.ContainsKey(name))
        {
            Debug.Log ((string.Format("adding profile key {0}", name)));
            mPerfNumbers.Add(name, 0.0f);
        }
        mLastProfileSampleName = name;
        mLastProfileSampleStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Adds the real time elapsed since the last StartPerfTimer to that name's total; a start at
    /// 2.0 s and an end at 2.5 s adds 0.5.
    /// </summary>
    private void EndPerfTimer()
    {
        if (mPerfNumbers.ContainsKey(mLastProfileSampleName))
        {
            mPerfNumbers[mLastProfileSampleName] += Time.realtimeSinceStartup - mLastProfileSampleStartTime;
        }
    }

    private void OutputPerfTimers()
    {
        foreach (KeyValuePair<string, float> entry in mPerfNumbers)
        {
        }
    }

    private bool LoadAll()
    {
        // Only ZipException is caught; any other failure propagates to Init's caller.
        string path = Application.dataPath;

        try
        {
            using (ZipFile zip = ZipFile.Read(path))
            {
                LoadFolderAndroid(zip, mDataPath, "/Abilities", ref AbilityProtos);
                LoadFolderAndroid(zip, mDataPath, "/Entities", ref EntityProtos);
                LoadFolderAndroid(zip, mDataPath, "/Maps", ref MapProtos);
                LoadFolderAndroid(zip, mDataPath, "/LootTables", ref LootTableProtos);
            }
        }
        catch (ZipException e)
        {
            Debug.Log("Caught Exception when loading from zip: " + e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads every file directly in path plus folder, then recurses into each subfolder by
    /// appending its last path segment. Every file gets the top-level path as its Folder.
    /// </summary>
    private void LoadFolder<T>(string path, string folder, ref Dictionary<string, T> loadedProtos) where T : CProtoData
    {
        if (!System.IO.Directory.Exists(path + folder))
        {
            return;
        }
        
        string[] files = System.IO.Directory.GetFiles(path + folder);
        foreach (string file in files)
        {
            LoadFile<T>(path, file, ref loadedProtos, typeof(T));
        }

        string[] subFolders = System.IO.Directory.GetDirectories(path + folder);
        foreach (string subFolder in subFolders)
        {
            string[] split = subFolder.Split('\\', '/');
            LoadFolder<T>(path, folder + "/" + split[split.Length - 1], ref loadedProtos);
        }
    }

    private void LoadFolderAndroid<T>(ZipFile zip, string dataPath, string folder, ref Dictionary<string, T> protos, params System.Type[] types) where T : CProtoData
    {
        if (zip == null)
        {
            return;
        }
        // Matches entries such as assets/Proto/Maps/a.xml for folder /Maps. Stripping assets/Proto
        // leaves /Maps/a.xml, which is appended to dataPath to build the request. With no types
        // given, each entry is read as T; with types given, it is read once per listed type.
        foreach (ZipEntry entry in zip.Entries)
        {
            if (entry.FileName.StartsWith("assets/Proto" + folder + "/"))
            {
                string completeZipFilename = entry.FileName.Remove(0, "assets/Proto".Length);
                string fullyQualifiedJarFilePath = completeZipFilename;
                string[] tempSplits = completeZipFilename.Split('\\', '/');
                completeZipFilename = completeZipFilename.Remove(completeZipFilename.Length - tempSplits[tempSplits.Length - 1].Length - 1);

                if (types != null && types.Length > 0)
                {
                    for (int i = 0; i < types.Length; i++)
                    {
                        LoadProtoFileAndroid<T>(dataPath + fullyQualifiedJarFilePath, ref protos, types[i]);
                    }
                }
                else
                {
                    LoadProtoFileAndroid<T>(dataPath + fullyQualifiedJarFilePath, ref protos, typeof(T));
                }
            }
        }
    }

    private void LoadFile<T>(string folder, string path, ref Dictionary<string, T> loadedProtos, System.Type type) where T : CProtoData
    {
        // Skips files that do not end in xml and types that are neither T nor a subclass of it. A
        // deserialization error is logged and that file is skipped.
        if (!path.EndsWith("xml"))
        {
            return;
        }

        if (type != typeof(T) && !type.IsSubclassOf(typeof(T)))
        {
            return;
        }

        MemoryStream stream = new MemoryStream(File.ReadAllBytes(path));
        XmlSerializer serializer = GetOrCreateSerializer(type);
        T data = null;
        try
        {
            data = (T)serializer.Deserialize(stream);
        }
        catch (Exception e)
        {
            CLog.Error("failed to load proto {0} ({1})", path, e);
        }
        stream.Close();
        if (data != null)
        {
            LoadFileInternal(folder, path, ref loadedProtos, ref data);
        }
    }

    private void LoadFileInternal<T>(string folder, string filePath, ref Dictionary<string, T> protos, ref T data) where T : CProtoData
    {
        data.Folder = folder;
        // ID is the dictionary's count before insertion, so the first proto of a category gets 0,
        // the next 1, and so on.
        data.ID = protos.Count;
        protos[data.Name] = data;

        // FileName is the last segment of the path after a / or \.
        string[] names = filePath.Split('\\', '/');
        data.FileName = names[names.Length - 1];
    }

    private void LoadProtoFileAndroid<T>(string fullyQualifiedJarFilePath, ref Dictionary<string, T> protos, System.Type type) where T : CProtoData
    {
        if (!fullyQualifiedJarFilePath.EndsWith(".xml"))
        {
            return;
        }

        if (type != typeof(T) && !type.IsSubclassOf(typeof(T)))
        {
            return;
        }

        WWW fileWWW = new WWW(fullyQualifiedJarFilePath);
        // Spins until the request finishes or reports an error, so this read blocks the caller.
        while (!fileWWW.isDone && fileWWW.error == null) { }

        if (fileWWW.error != null)
        {
            CLog.Error("fileWWW.error: " + fileWWW.error);
            return;
        }

        StringReader input = new StringReader(fileWWW.text);
        // The first character of the text is read and discarded before deserializing.
        input.Read();
        XmlSerializer serializer = GetOrCreateSerializer(type);
        T data = null;
        try
        {
            data = (T)serializer.Deserialize(input);
        }
        catch (Exception e)
        {
            CLog.Error("failed to load proto {0} ({1})", fullyQualifiedJarFilePath, e);
        }
        if (data != null)
        {
            // Protos loaded this way get an empty Folder.
            LoadFileInternal<T>(string.Empty, fullyQualifiedJarFilePath, ref protos, ref data);
        }

        input.Close();
    }

    public Dictionary<string, T> GetProtos<T>() where T : CProtoData
    {
        // Compares T exactly, so a subclass as the type argument falls through to null.
        if (typeof(T) == typeof(CAbilityProto)) 
        {
            return AbilityProtos as Dictionary<string, T>;
        }
        else if (typeof(T) == typeof(CEntityProto))
        {
            return EntityProtos as Dictionary<string, T>;
        }
        else if (typeof(T) == typeof(CMapProto))
        {
            return MapProtos as Dictionary<string, T>;
        }
        else if (typeof(T) == typeof(CLootTableProto))
        {
            return LootTableProtos as Dictionary<string, T>;
        }

        return null;
    }

    public T GetProto<T>(string protoName) where T : CProtoData
    {
        // A null or empty name returns null without a warning; an unknown name or type warns.
        if (string.IsNullOrEmpty(protoName)) {return null;}

        Dictionary<string, T> protos = GetProtos<T>();
        if (protos == null)
        {
            CLog.Warn("couldn't find any protos of type {0}", typeof(T));
            return null;
        }
        
        T proto;
        if (!protos.TryGetValue(protoName, out proto))
        {
            CLog.Warn("couldn't find a proto of type {0} for protoName {1}", typeof(T), protoName);
            return null;
        }

        return proto;
    }

    public bool PreloadProtoData<T>(string protoName) where T : CProtoData
    {
        // True only when the proto was found and its Preload was called.
        if (string.IsNullOrEmpty(protoName)) {return false;}

        CProtoData proto = GetProto<T>(protoName);
        if (proto == null)
        {
            return false;
        }
        proto.Preload();
        return true;
    }
}
