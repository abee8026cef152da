using MultiLan;
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace MultiLan
{
public sealed class LocalMultiLan
{
    /// <summary>
    /// Guards only the creation of _multiLan; the null check in Instance runs outside it, so racing
    /// callers may each resolve the folder path but only one creates the instance.
    /// </summary>
    private static readonly object _lock = new object(); // Lock objekt a szálbiztonság érdekében
    private static MultiLan _multiLan;            // MultiLan példány

    // Publikus singleton tulajdonság, amely szálbiztos inicializálással éri el a példányt
    public static MultiLan Instance
    {
        get
        {
            if (_multiLan == null)
            {
                InitializeMultiLan();
            }
            return _multiLan;
        }
    }

    // Az InitializeMultiLan metódus létrehozza a MultiLan példányát, szálbiztos módon
    private static void InitializeMultiLan()
    {
        // Meghatározza a translates könyvtár elérési útját
        string localPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "translates");
        // Path.Combine with a non-empty segment never returns an empty string, so the else branch
        // cannot be reached from this value.
        if (!string.IsNullOrEmpty(localPath))
        {
            var pat = localPath;

            // Falls back to a translates folder one level above the assembly; existence of that
            // folder is not checked, so a missing file surfaces from the MultiLan constructor.
            if (!Directory.Exists(pat))
            {
                var location = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))?.Parent?.FullName;
                pat = Path.Combine(location,"translates");
               
                
            }
            lock (_lock)
            {
                if (_multiLan == null)
                {
                    _multiLan = new MultiLan(Path.Combine(pat, "hulang.config"));
                }
            }
        }
        else
        {
            throw new Exception("Az alkalmazás könyvtára nem található.");
        }
    }

    // A Translate metódus továbbhívja a fordítást a singleton példányon
    public static string Translate(string key)
    {
        // Does not initialize on demand, so Instance must be read at least once before calling
        // Translate.
        if (_multiLan == null)
        {
            throw new InvalidOperationException("A MultiLan nem inicializálódott.");
        }
        return _multiLan.Translate(key);
    }
}
}
