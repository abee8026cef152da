// Stand-in for the host (Revit API): what the host hands an application at startup; ribbon calls record what was added.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        /// <summary>The tab that panels created without a tab name go to.</summary>
        public const string AddInsTab = "Add-Ins";

        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public UIControlledApplication() : this(new ControlledApplication()) { }

        public UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
        }

        public Autodesk.Revit.DB.AddInId ActiveAddInId { get; set; } = new Autodesk.Revit.DB.AddInId(new Guid("6d1f1c2a-0000-4000-8000-000000000175"));

        public ControlledApplication ControlledApplication { get; }

        /// <summary>Binds the add-in to a host command; the stand-in keeps the bindings, and a command's BeforeExecuted is raised by RaiseBeforeExecuted.</summary>
        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            var binding = new AddInCommandBinding(revitCommandId);
            Bindings.Add(binding);
            return binding;
        }

        /// <summary>Stand-in only: the command bindings made.</summary>
        public List<AddInCommandBinding> Bindings { get; } = new List<AddInCommandBinding>();

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel(AddInsTab, panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabName != AddInsTab && !RibbonTabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"No tab named {tabName}.");
            if (_panels.Any(p => p.TabName == tabName && p.Name == panelName))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"A panel named {panelName} is already in {tabName}.");
            var panel = new RibbonPanel(tabName, panelName);
            _panels.Add(panel);
            Autodesk.Windows.ComponentManager.Ribbon.FindTab(tabName)?.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = new Autodesk.Windows.RibbonPanelSource { Id = panelName, Title = panelName } });
            return panel;
        }

        public void CreateRibbonTab(string tabName)
        {
            if (RibbonTabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"A tab named {tabName} already exists.");
            RibbonTabs.Add(tabName);
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Name = tabName, Title = tabName });
        }

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        public event EventHandler<DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged;

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels(AddInsTab);

        public List<RibbonPanel> GetRibbonPanels(string tabName) => _panels.Where(p => p.TabName == tabName).ToList();

        public List<RibbonPanel> GetRibbonPanels(Tab tab) => GetRibbonPanels(tab == Tab.AddIns ? AddInsTab : tab.ToString());

        public event EventHandler<IdlingEventArgs> Idling;

        public IntPtr MainWindowHandle { get; set; } = IntPtr.Zero;

        /// <summary>Stand-in only: the tabs created so far, in order.</summary>
        public IList<string> RibbonTabs { get; } = new List<string>();

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>Stand-in only: the handlers subscribed now, per event name.</summary>
        public int SubscriberCount(string eventName)
        {
            switch (eventName)
            {
                case nameof(DialogBoxShowing): return DialogBoxShowing?.GetInvocationList().Length ?? 0;
                case nameof(DockableFrameFocusChanged): return DockableFrameFocusChanged?.GetInvocationList().Length ?? 0;
                case nameof(DockableFrameVisibilityChanged): return DockableFrameVisibilityChanged?.GetInvocationList().Length ?? 0;
                case nameof(Idling): return Idling?.GetInvocationList().Length ?? 0;
                case nameof(SelectionChanged): return SelectionChanged?.GetInvocationList().Length ?? 0;
                case nameof(ViewActivated): return ViewActivated?.GetInvocationList().Length ?? 0;
                default: return ControlledApplication.SubscriberCount(eventName);
            }
        }

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
    }
}
