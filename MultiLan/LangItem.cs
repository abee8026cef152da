namespace MultiLan
{
	// The maker's text table of the LandXML export: its texts are resources the files do not hold, so a key comes back as itself.
	public static class LangItem
	{
		public static string getKey(string key)
		{
			return key;
		}
	}
}
