namespace prjImportTopo
{
	/// <summary>
	/// The names of the import's shared settings: ImportPointType is the kind of import that clImportTopo
	/// reads.
	/// </summary>
	public static class ImportSettingNames
	{
		public const string ImportPointType = "ImportPointType";
	}
}
