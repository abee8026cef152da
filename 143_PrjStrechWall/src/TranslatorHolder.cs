/*
 * Holds one shared MultiLan translator, built lazily from a language file found beside the
 * executing assembly or, when that folder is missing, under its parent folder. GetTranslator
 * builds it on demand, while Translate only uses one that already exists.
 */
using MultiLan;
using System;
using System.IO;
using System.Reflection;

internal sealed class TranslatorHolder
{
    // Methods
    public TranslatorHolder()
    {
    }

    public static MultiLan.MultiLan GetTranslator()
    {
        if (translator == null)
        {
            EnsureTranslator();
        }
        return translator;
    }

    private static void EnsureTranslator()
    {
        string languageFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + StringResolver.bu(1845481024);
        if (string.IsNullOrEmpty(languageFolder))
        {
            throw new Exception(StringResolver.bu(1845481111));
        }
        string folder = languageFolder;
        // Fallback to a different resolved subfolder under the assembly folder's parent; if that
        // parent is null, as for a root folder, Path.Combine throws.
        if (!Directory.Exists(folder))
        {
            string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            folder = Path.Combine(Directory.GetParent(assemblyFolder)?.FullName, StringResolver.bu(1845481036));
        }
        lock (syncRoot)
        {
            // Checked again inside the lock so that two threads which both saw null still create
            // only one instance.
            if (translator == null)
            {
                translator = new MultiLan.MultiLan(Path.Combine(folder, StringResolver.bu(1845481145)));
            }
        }
    }

    public static string Translate(string text)
    {
        // Throws unless GetTranslator has run first, since only that path creates the translator.
        if (translator == null)
        {
            throw new InvalidOperationException(StringResolver.bu(1845481208));
        }
        return translator.Translate(text);
    }

    // Fields
    private static MultiLan.MultiLan translator = null;
    private static readonly object syncRoot = new object();
}
