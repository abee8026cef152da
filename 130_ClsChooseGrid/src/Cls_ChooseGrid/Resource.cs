namespace Cls_ChooseGridAdv.My.Resources
{
	/// <summary>The advanced grid chooser's resources, which the first commit does not hold: each text is its name.</summary>
	internal static class Resource
	{
		internal static string DefaultFamilyName => nameof(DefaultFamilyName);
	}
}
