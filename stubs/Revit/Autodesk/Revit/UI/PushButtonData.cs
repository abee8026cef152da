// Stand-in for the host (Revit API): describes a push button that runs a command class.
namespace Autodesk.Revit.UI
{
    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string AvailabilityClassName { get; set; }

        public string ClassName { get; set; }

        internal override RibbonItem CreateItem() => new PushButton(this);
    }
}
