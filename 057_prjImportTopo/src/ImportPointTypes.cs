namespace prjImportTopo
{
	/// <summary>
	/// The kinds of import that clImportTopo runs: a toposolid (TopographyDirect, hosts from
	/// 2024), a topography surface (Topography, earlier hosts) or family instances at the points (Points).
	/// </summary>
	public static class ImportPointTypes
	{
		public const string TopographyDirect = "TopographyDirect";

		public const string Topography = "Topography";

		public const string Points = "Points";
	}
}
