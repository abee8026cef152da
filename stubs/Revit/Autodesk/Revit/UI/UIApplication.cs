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

        /// <summary>Every command can be posted here.</summary>
        public bool CanPostCommand(RevitCommandId commandId) => commandId != null;

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreateRibbonPanel(tabName, panelName);

        public void CreateRibbonTab(string tabName) => Ribbon.CreateRibbonTab(tabName);

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        public bool IsValidObject => true;

        public event EventHandler<DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged;

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        public System.Collections.Generic.List<RibbonPanel> GetRibbonPanels(string tabName) => Ribbon.GetRibbonPanels(tabName);

        /// <summary>Makes the session's document saved at the path the active one.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            Document document = System.Linq.Enumerable.FirstOrDefault(Application.Documents, d => d.PathName == fileName)
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The file " + fileName + " does not exist.");
            ActiveUIDocument = new UIDocument(document);
            return ActiveUIDocument;
        }

        public event EventHandler<IdlingEventArgs> Idling;

        public IntPtr MainWindowHandle { get; set; } = IntPtr.Zero;

        public Rectangle MainWindowExtents { get; set; } = new Rectangle(0, 0, 1920, 1040);

        public void PostCommand(RevitCommandId commandId) => PostedCommands.Add(commandId);

        /// <summary>Commands posted to run after the current API call, in order; the host runs them, this stand-in keeps them.</summary>
        public System.Collections.Generic.List<RevitCommandId> PostedCommands { get; } = new System.Collections.Generic.List<RevitCommandId>();

        /// <summary>Stand-in only: the host's idle moment, in which it raises Idling.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());

        /// <summary>Stand-in only: the ribbon this user interface adds its tabs and panels to.</summary>
        public UIControlledApplication Ribbon { get; set; } = new UIControlledApplication();

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<ViewActivatingEventArgs> ViewActivating;
    }
}
