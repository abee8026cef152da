/*
 * Declares checks and copy steps for openings and cuts on Revit elements. DoFlatOpeningsExist and
 * GetFlatOpenings take an element and a flag for shaft openings. GetFailingIds and AnyCutsToRepeat
 * take an element and a TopoElemType. RepeatCutAndJoins pairs a source element with a destination
 * element.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS
{
    internal interface ICutManager
    {
        bool DoFlatOpeningsExist ( Element elem , bool includeShaftOpenings );
        void RepeatCutAndJoins ( Element sourceElement , Element destinationElement );
        IList<Opening> GetFlatOpenings ( Element elem , bool includeShaftOpenings );
        IList<ElementId> GetFailingIds ( Element element , TopoElemType topoElementType );
        bool AnyCutsToRepeat ( Element getElement , TopoElemType topoElemType );
    }
}
