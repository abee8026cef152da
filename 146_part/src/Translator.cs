/*
 * Lazily builds a single shared MultiLan instance from a language folder. It looks first for a
 * path next to the executing assembly, then for a folder under that directory's parent.
 * GetTranslator creates the instance on first use. The static Translate needs the instance to
 * exist already, and throws InvalidOperationException otherwise.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.VisualBasic.CompilerServices;

internal sealed class Translator
{
    public Translator()
    {
    }

    public static MultiLan GetTranslator()
    {
        if (Translator.instance == null)
        {
            Translator.Initialize();
        }

        return Translator.instance;
    }

    private static void Initialize()
    {
        string text =
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
            StringResolver.GetString(657137945);
        bool flag = !string.IsNullOrEmpty(text);
        checked
        {
            if (flag)
            {
                string text2 = text;
                bool flag2 = !Directory.Exists(text2);
                if (flag2)
                {
                    string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // If the assembly directory has no parent, the null FullName makes
                    // Path.Combine throw ArgumentNullException.
                    text2 = Path.Combine(Directory.GetParent(directoryName)?.FullName, StringResolver.GetString(657137925));
                }

                object obj = Translator.syncRoot;
                ObjectFlowControl.CheckForSyncLockOnValueType(obj);
                bool flag3 = false;
                try
                {
                    Monitor.Enter(obj, ref flag3);
                    // The second null check inside the lock makes concurrent first callers create
                    // only one instance.
                    bool flag4 = Translator.instance == null;
                    if (flag4)
                    {
                        Translator.instance = new MultiLan(Path.Combine(text2, StringResolver.GetString(657137934)));
                    }
                }
                finally
                {
                    if (flag3)
                    {
                        Monitor.Exit(obj);
                    }
                }
            }
            else
            {
                // This is reached only when the combined directory string is empty.
                throw new Exception(StringResolver.GetString(657138019));
            }
        }
    }

    public static string Translate(string text)
    {
        bool flag = Translator.instance == null;
        if (flag)
        {
            throw new InvalidOperationException(StringResolver.GetString(657137987));
        }

        return Translator.instance.Translate(text);
    }

    private static MultiLan instance;

    private static readonly object syncRoot = RuntimeHelpers.GetObjectValue(new object());
}
