namespace AlignToSurface.Entities.InterfacemanagerNS
{
	/// <summary>
	/// What the running host offers.
	/// </summary>
	public interface IInterfaceManager
	{
		/// <summary>
		/// Whether the host is one of the versions that hold toposolids (newer than 2023).
		/// </summary>
		bool IsRevit2023_2026 { get; }
	}
}
