namespace Cls_ChooseGrid
{
	/// <summary>
	/// The grid chooser's current setting: its number names the grid type that the chooser keeps and makes, as the
	/// window's OK stores it (Pg_CurrChoice), Std_Grids until one is stored.
	/// </summary>
	public sealed class Frm_Setting
	{
		public static readonly Frm_Setting C = new Frm_Setting();

		public string Number
		{
			get
			{
				string number = "Std_Grids";
				Mdl_ChooseGrid.Rgs_Get(ref number, "Pg_CurrChoice");
				return number;
			}
		}
	}
}
