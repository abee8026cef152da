namespace prjImportTopo
{
	/// <summary>
	/// The names of the import's shared settings: j is the kind of import that clImportTopo reads.
	/// </summary>
	public static class u
	{
		public const string j = "ImportPointType";
	}
}
