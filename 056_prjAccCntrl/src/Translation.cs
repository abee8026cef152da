/*
 * Creates one shared translator from a language file next to the executing assembly, using a
 * folder in the parent directory if the first folder is missing. GetTranslator builds it on first
 * use under a lock. Translate needs it to exist already and throws otherwise.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.VisualBasic.CompilerServices;

public class Translation
{
	private static MultiLan.MultiLan translator;

	private static readonly object syncRoot = RuntimeHelpers.GetObjectValue(new object());

	public static MultiLan.MultiLan GetTranslator()
	{
		if (translator == null)
		{
			LoadTranslator();
		}
		return translator;
	}

	private static void LoadTranslator()
	{
		string text = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + StringCache.GetString(758051397);
		if (!string.IsNullOrEmpty(text))
		{
			string path = text;
			// If the folder beside the assembly is absent, the parent directory's folder is used
			// without checking that it exists.
			if (!Directory.Exists(path))
			{
				string directoryName2 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				path = Path.Combine(Directory.GetParent(directoryName2)?.FullName, StringCache.GetString(758051409));
			}
			object objectValue = RuntimeHelpers.GetObjectValue(syncRoot);
			ObjectFlowControl.CheckForSyncLockOnValueType(objectValue);
			bool lockTaken = false;
			try
			{
				Monitor.Enter(objectValue, ref lockTaken);
				// The null check is repeated inside the lock so that two threads passing
				// GetTranslator's check at once create only one instance.
				if (translator == null)
				{
					translator = new MultiLan.MultiLan(Path.Combine(path, StringCache.GetString(758051418)));
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(objectValue);
				}
			}
			return;
		}
		throw new Exception(StringCache.GetString(758051443));
	}

	public static string Translate(string text)
	{
		// Translate never loads the translator itself, so GetTranslator must have run first or
		// this throws.
		if (translator == null)
		{
			throw new InvalidOperationException(StringCache.GetString(758051339));
		}
		return translator.Translate(text);
	}
}
