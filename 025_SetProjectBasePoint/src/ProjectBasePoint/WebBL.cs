namespace SetProjectBasePoint.ProjectBasePoint
{
	/// <summary>
	/// Holds no members.
	/// </summary>
	public static class WebBL
	{
	}
}
