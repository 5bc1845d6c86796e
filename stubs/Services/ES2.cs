// Stand-in for Easy Save 2 (ES2): each file's tags kept as "tag<TAB>type<TAB>value" lines under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // "banana.dat?tag=Gold" -> full file path and tag (null without one).
    static string FilePath(string path, out string tag)
    {
        int q = path.IndexOf("?tag=");
        tag = q < 0 ? null : path.Substring(q + 5);
        return Path.Combine(Application.persistentDataPath, q < 0 ? path : path.Substring(0, q));
    }

    static Dictionary<string, string[]> Read(string file)
    {
        var tags = new Dictionary<string, string[]>();
        if (File.Exists(file))
            foreach (var parts in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                tags[parts[0]] = parts;
        return tags;
    }

    static string Value(string path)
    {
        var file = FilePath(path, out var tag);
        return Read(file).TryGetValue(tag, out var parts) ? parts[2] : throw new KeyNotFoundException("ES2: no tag " + tag + " in " + file);
    }

    public static bool Exists(string path)
    {
        var file = FilePath(path, out var tag);
        return tag == null ? File.Exists(file) : Read(file).ContainsKey(tag);
    }

    public static void Save<T>(T value, string path)
    {
        var file = FilePath(path, out var tag);
        var tags = Read(file);
        var text = value is System.Array a ? string.Join(",", a.Cast<object>().Select(o => System.Convert.ToString(o, Inv))) : System.Convert.ToString(value, Inv);
        tags[tag] = new[] { tag, typeof(T).Name, text };
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllLines(file, tags.Values.Select(p => string.Join("\t", p)));
    }

    /// <summary>
    /// Only types Convert.ChangeType handles load here, so Unity types such as Vector3 throw, while
    /// Easy Save 2 loads them.
    /// </summary>
    public static T Load<T>(string path) => (T)System.Convert.ChangeType(Value(path), typeof(T), Inv);

    public static T[] LoadArray<T>(string path)
    {
        var text = Value(path);
        return text.Length == 0 ? new T[0] : text.Split(',').Select(s => (T)System.Convert.ChangeType(s, typeof(T), Inv)).ToArray();
    }
}
