/*
 * Snapshot of one family symbol node. Besides the shared view settings, it stores the node's
 * rectangle and 3D view settings as lists of doubles. Each XYZ is converted with ToList when
 * saving and back with ToXYZ when restoring, in the same tuple order.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using PluginLib.Extensions;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public class FamilySymbolModelState : SettingsState
    {
        public FamilySymbolModelState()
        {
        }

        public FamilySymbolModelState(FamilySymbolModel sb) : base(sb)
        {
            // Both values are optional. A null on the node leaves the matching property null.
            if (sb.RectangleView != null)
            {
                ViewRectangle = (sb.RectangleView.Value.Item1.ToList(), sb.RectangleView.Value.Item2.ToList());
            }

            if (sb.SettingsView3d != null)
            {
                View3dSettings = (
                    sb.SettingsView3d.Value.Item1.ToList(),
                    sb.SettingsView3d.Value.Item2.ToList(),
                    sb.SettingsView3d.Value.Item3.ToList());
            }
        }

        public (List<double>, List<double>)? ViewRectangle { get; set; }
        public (List<double>, List<double>, List<double>)? View3dSettings { get; set; }

        public void WriteState(FamilySymbolModel fam)
        {
            WriteProps(fam);

            // A missing saved value leaves the node's current rectangle or 3D settings unchanged
            // rather than clearing them.
            if (ViewRectangle != null)
            {
                fam.RectangleView = (ViewRectangle.Value.Item1.ToXYZ(), ViewRectangle.Value.Item2.ToXYZ());
            }

            if (View3dSettings != null)
            {
                fam.SettingsView3d = (View3dSettings.Value.Item1.ToXYZ(), View3dSettings.Value.Item2.ToXYZ(),
                    View3dSettings.Value.Item3.ToXYZ());
            }
        }
    }
}
