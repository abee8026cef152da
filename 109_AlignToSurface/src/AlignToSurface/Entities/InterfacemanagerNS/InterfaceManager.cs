namespace AlignToSurface.Entities.InterfacemanagerNS
{
	/// <summary>
	/// Answers from the version that the start read (the container's one version reader).
	/// </summary>
	internal class InterfaceManager : IInterfaceManager
	{
		private readonly IRevitVersionInfo _versionInfo;

		public InterfaceManager(IRevitVersionInfo versionInfo)
		{
			_versionInfo = versionInfo;
		}

		public bool IsRevit2023_2026 => _versionInfo.IsNewerThenRevit2023();
	}
}
