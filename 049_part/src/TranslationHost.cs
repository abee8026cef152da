using System;
using System.IO;
using System.Reflection;
using MultiLan;

public sealed class TranslationHost
{
	/// <summary>
	/// Builds the translator on first use. Translate requires this to have been called first.
	/// </summary>
	public static MultiLan.MultiLan GetTranslator()
	{
		if (TranslationHost.translator == null)
		{
			TranslationHost.Initialize();
		}
		return TranslationHost.translator;
	}

	private static void Initialize()
	{
		string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		string text = Path.Combine(directoryName, CallerProbe.GetString(440008563));
		if (!string.IsNullOrEmpty(text))
		{
			string text2 = text;
			if (!Directory.Exists(text2))
			{
				// The language folder is not beside the executable, so this tries the executable
				// folder's parent. At a drive root the parent is null, and Path.Combine throws.
				text2 = Path.Combine(Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))?.FullName, CallerProbe.GetString(440008563));
			}
			lock (TranslationHost.syncRoot)
			{
				// Checked again under the lock so concurrent first calls create only one instance.
				if (TranslationHost.translator == null)
				{
					TranslationHost.translator = new MultiLan.MultiLan(Path.Combine(text2, CallerProbe.GetString(440008568)));
				}
			}
			return;
		}
		throw new Exception(CallerProbe.GetString(440008533));
	}

	public static string Translate(string strText2Translation)
	{
		if (TranslationHost.translator == null)
		{
			throw new InvalidOperationException(CallerProbe.GetString(440008525));
		}
		return TranslationHost.translator.Translate(strText2Translation);
	}

	public TranslationHost()
	{
	}

	private static MultiLan.MultiLan translator;

	private static readonly object syncRoot = new object();
}
