/*
 * Shows and returns ToposolidProperties and raises two parameterless events, EditTypePushed and
 * ViewClosing.
 */
using System;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS
{
    internal interface IToposolidPropertiesView
    {
        void Show(ToposolidProperties toposolidProperties);
        ToposolidProperties Get();
        event Action EditTypePushed;
        event Action ViewClosing;
    }
}
