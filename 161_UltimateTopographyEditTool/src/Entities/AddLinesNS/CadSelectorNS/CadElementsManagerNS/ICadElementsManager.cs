/*
 * Declares the handling of CAD imports. Init receives the UIApplication. The other members collect
 * visible CAD elements and build boxes whose ids come back. They also map a DirectShape id to a
 * CAD reference, list its layers for the layer view, and hide, rehide or reselect layers.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS
{
    internal interface ICadElementsManager
    {
        void Init(UIApplication uiApplication);
        void CollectVisibleCadElements();
        bool IsAny();
        IList<ElementId> CreateBoxes();
        Reference GetReferenceFromDirectShape(ElementId referenceElementId);
        IList<ListViewElement> GetLayerListViewElements(Reference reference);
        void UnselectCurrentLayersAndSetNew(Reference reference, IList<ElementId> selectedLayerIds);
        void RehideElements(Reference cadReference);
        void HideAllElements(Reference cadReference);
    }
}
