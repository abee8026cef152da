/*
 * Exposes one fixed GUID string through the HostDoesntFound property.
 */
namespace AlignToSurface.Tools
{
    public static class ProjectGuid
    {
		public static string HostDoesntFound => "7cfaff5a-9efc-4b6f-be6c-433ef8881f21";
    }
}
