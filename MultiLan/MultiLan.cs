using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace MultiLan
{
	// The maker's translator: a language file of "text": "translation" pairs; a text that it lacks stays as it is.
	public class MultiLan
	{
		private readonly Dictionary<string, string> translations = new Dictionary<string, string>();

		public MultiLan(string path)
		{
			if (!File.Exists(path))
				return;
			foreach (Match match in Regex.Matches(File.ReadAllText(path), "\"((?:[^\"\\\\]|\\\\.)*)\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\""))
				this.translations[Regex.Unescape(match.Groups[1].Value)] = Regex.Unescape(match.Groups[2].Value);
		}

		public string Translate(string text)
		{
			return text != null && this.translations.TryGetValue(text, out string translation) ? translation : text;
		}
	}
}
