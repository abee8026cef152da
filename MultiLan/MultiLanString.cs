using System;

namespace MultiLan
{
	// The maker's translator of a tool's own text keys: without a language file the key's name is the text.
	public static class MultiLanString
	{
		public static string GetMultiLang(Enum key)
		{
			return key.ToString();
		}
	}
}
