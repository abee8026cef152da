/*
 * Lazily opens one shared MultiLan translator over C15.accdb and answers key lookups through it;
 * Translate works only after Instance has been read at least once.
 */
using MultiLan;
using System;
using System.IO;
using System.Reflection;

public static class LocalMultiLan
{
    private static MultiLan.MultiLan _instance;
    private static readonly object _lock = new object();

    public static MultiLan.MultiLan Instance
    {
        get
        {
            // This first check runs without the lock; InitializeInstance checks again under the
            // lock, so threads racing here still create only one instance.
            if (_instance == null)
            {
                InitializeInstance();
            }
            return _instance;
        }
    }

    private static void InitializeInstance()
    {
        string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\C15";
        if (!string.IsNullOrEmpty(assemblyPath))
        {
            string basePath = assemblyPath;
            // If no C15 folder sits beside the assembly, use the one in its parent folder, e.g.
            // app\bin\C15 falls back to app\C15.
            if (!Directory.Exists(basePath))
            {
                basePath = Path.Combine(Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))?.FullName, "C15");
            }
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new MultiLan.MultiLan(Path.Combine(basePath, "C15.accdb"));
                }
            }
        }
        else
        {
            throw new Exception("Không tìm thấy đường dẫn.");
        }
    }

    public static string Translate(string key)
    {
        // Unlike Instance, this does not create the translator when it is missing.
        if (_instance == null)
        {
            throw new InvalidOperationException("MultiLan instance chưa được khởi tạo.");
        }
        return _instance.Translate(key);
    }
}
