using System;
using System.IO;
using System.Reflection;

/// <summary>
/// Holds one MultiLan per process, created lazily from the translation file on first use and reused
/// by every button.
/// </summary>
internal sealed class TranslationHelper
{
	private static MultiLan.MultiLan translator;

	private static readonly object SyncRoot = new object();

	public static MultiLan.MultiLan GetTranslator()
	{
		// The null check outside the lock is the fast path; two threads can both see null here, so
		// Initialize re-checks under SyncRoot before creating the translator.
		if (translator == null)
		{
			Initialize();
		}
		return translator;
	}

	private static void Initialize()
	{
		string languageFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + StringDecoder.Decode(1483168437);
		// The concatenation always yields a non-empty string, even when GetDirectoryName returns
		// null, so the throwing branch below is never reached from this check.
		if (!string.IsNullOrEmpty(languageFolder))
		{
			string folder = languageFolder;
			// When the language folder is not beside the assembly, the lookup falls back to a
			// folder under the assembly's parent directory.
			if (!Directory.Exists(folder))
			{
				string assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				// If the assembly sits at a root, GetParent returns null and Path.Combine receives
				// null, which throws ArgumentNullException.
				folder = Path.Combine(Directory.GetParent(assemblyFolder)?.FullName, StringDecoder.Decode(1483168417));
			}
			lock (SyncRoot)
			{
				// Second check inside the lock ensures only one MultiLan is ever assigned, even
				// when several callers reach Initialize at once.
				if (translator == null)
				{
					// The translation file name is combined with whichever folder was chosen
					// above; MultiLan receives the full path.
					translator = new MultiLan.MultiLan(Path.Combine(folder, StringDecoder.Decode(1483168348)));
				}
			}
		}
		else
		{
			throw new Exception(StringDecoder.Decode(1483168323));
		}
	}

	/// <summary>
	/// Unlike GetTranslator, this does not initialize on demand; it throws until GetTranslator has
	/// run at least once.
	/// </summary>
	public static string Translate(string text)
	{
		if (translator == null)
		{
			throw new InvalidOperationException(StringDecoder.Decode(1483168374));
		}
		return translator.Translate(text);
	}
}
