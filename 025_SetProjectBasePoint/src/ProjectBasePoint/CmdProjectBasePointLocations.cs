using Autodesk.Revit.UI;

namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// The host command that SetLocationCommand posts: the project's Location dialog.
    /// </summary>
    public static class CmdProjectBasePointLocations
    {
        public const PostableCommand Command = PostableCommand.Location;
    }
}
