/*
 * Contract for storing a cross line with its view, line, text note ids and isogypsums; only Save
 * also records a view direction.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
namespace ML.Entities.CrossLine;
    
public interface IProjectCrossLineStorage
{
    void Save(View view, Line line, IList<ElementId> textNotesIds, 
        IEnumerable<ModelCurve> isogypsums, XYZ viewDirection);
    void SetNewDataForExistingCrossLine(View view, Line line, 
        IList<ElementId> textNotesIds, IEnumerable<ModelCurve> isogypsums);
}
