// Stand-in for the host (Revit API): a push button on a ribbon panel, naming the command class it runs.
namespace Autodesk.Revit.UI
{
    public class PushButton : RibbonButton
    {
        public PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }

        public string AssemblyName { get; set; }

        public string AvailabilityClassName { get; set; }

        public string ClassName { get; set; }
    }
}
