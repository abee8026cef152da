namespace prjImportTopo
{
	/// <summary>
	/// The import's working values: the length unit of the points file, as the units dialog
	/// (FrmUnits) numbers it, kept for the conversions after the file is read.
	/// </summary>
	public static class WrkVars
	{
		public static int vFileunitdrawingIndex;
	}
}
