// Stand-in for the host (Revit API): the help that F1 opens for a ribbon item.
namespace Autodesk.Revit.UI
{
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public string HelpPath { get; set; }

        public ContextualHelpType HelpType { get; set; }
    }
}
