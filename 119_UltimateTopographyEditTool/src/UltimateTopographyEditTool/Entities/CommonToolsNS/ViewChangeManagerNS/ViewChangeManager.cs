/*
 * Tracks Revit view activations. Init stores the active UI document and subscribes to the
 * application's ViewActivated event. Each activation records the view that was active before it
 * and passes the newly active view to ActiveViewChanged subscribers. SetPreviousView relies on
 * both the document from Init and the recorded view, and closes the open UI view showing the
 * active graphical view. Disable removes the subscription.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS
{
    public class ViewChangeManager : IViewChangeManager
    {
        private UIDocument uiDocument;

        private View activeViewBeforeChange;

        private Action<View> _activeViewChanged;

        public ViewChangeManager()
        { }

        public event Action<View> ActiveViewChanged
        {
            add { _activeViewChanged += value; }
            remove { _activeViewChanged -= value; }
        }


        public void Init(UIApplication uiApplication)
        {
            if (uiApplication == null) return;

            uiDocument = uiApplication.ActiveUIDocument;

            activeViewBeforeChange = null;

            // Each Init call adds the handler once more, and each Disable call removes one
            // subscription, so the calls should be paired.
            uiApplication.ViewActivated += OnActiveViewChanged;
        }

        private void OnActiveViewChanged(object sender, ViewActivatedEventArgs e)
        {
            activeViewBeforeChange = e.PreviousActiveView;

            _activeViewChanged?.Invoke(e.CurrentActiveView);
        }

        public void Disable(UIApplication uiApplication)
        {
            if (uiApplication == null)
            {
                return;
            }

            uiApplication.ViewActivated -= OnActiveViewChanged;
        }

        /// <summary>
        /// Returns false only when no activation has been recorded. It returns true even when no
        /// open UI view matches and nothing is closed.
        /// </summary>
        public bool SetPreviousView()
        {
            if (activeViewBeforeChange == null)
                return false;

            var changedView = uiDocument.GetOpenUIViews().FirstOrDefault(VerifyViewMatch);

            changedView?.Close();

            return true;
        }

        /// <summary>
        /// Matches by element id, so only the UI view of the document's current active graphical
        /// view passes.
        /// </summary>
        private bool VerifyViewMatch(UIView uiView)
        {
            return uiView.ViewId.Equals(uiDocument.ActiveGraphicalView.Id);
        }
    }
}
