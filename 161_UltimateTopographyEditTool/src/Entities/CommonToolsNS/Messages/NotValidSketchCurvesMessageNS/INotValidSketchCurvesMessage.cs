/*
 * Post takes a Document and a nested list of curve lists and returns a
 * NotValidSketchCurvesMessageResult. GetValidDirShapeIds returns element ids for a given document.
 */
using System.Collections.Generic;

using UltimateTopographyEditTool.Common.EnumsNS;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS
{
    internal interface INotValidSketchCurvesMessage
    {
        void Init();

        NotValidSketchCurvesMessageResult Post
            (Document doc, IList<IList<Curve>> curves);

        IList <ElementId> GetValidDirShapeIds(Document doc);
    }
}
