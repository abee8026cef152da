// Stand-in for the host (Revit API): the host's user interface, with its application and active document.
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public UIApplication(Application application)
        {
            Application = application;
        }

        public AddInId ActiveAddInId { get; set; } = new AddInId(new System.Guid("6d1f1c2a-0000-4000-8000-000000000126"));
        public UIDocument ActiveUIDocument { get; set; }

        public Application Application { get; }

        public IntPtr MainWindowHandle { get; set; } = IntPtr.Zero;

        public Rectangle MainWindowExtents { get; set; } = new Rectangle(0, 0, 1920, 1040);

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<ViewActivatingEventArgs> ViewActivating;
    }
}
