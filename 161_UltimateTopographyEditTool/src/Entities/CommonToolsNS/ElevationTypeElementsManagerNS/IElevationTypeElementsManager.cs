/*
 * Has Init, which takes a Document, and GetElements, which returns a list of ElevationTypeElement
 * values from the MVVM misc namespace.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS
{
    internal interface IElevationTypeElementsManager
    {
        void Init( Document doc );
        IList<ElevationTypeElement> GetElements ();
    }
}
