/*
 * Runs as a Revit command with a manual transaction: it takes the first mesh from the geometry of
 * one fixed element, asks BorderBySplitLineFixer for split lines against another fixed element,
 * and shows each returned line as its own generic-model DirectShape.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using ShapeByTopography;
using ShapeByTopography.Common.MultilangManagerNS;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ShapeByTopography
{
    [Transaction(TransactionMode.Manual)]
    public class BorderSplitLineExternalTestCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {


            var doc = commandData.Application.ActiveUIDocument.Document;

            var id = new ElementId(354998);

            var mesh = (doc.GetElement(new ElementId(350360))).get_Geometry(new Options()).OfType<Mesh>().FirstOrDefault();
            var lines = new BorderBySplitLineFixer().DefineSplitLinesToInsert(doc, id, new List<Mesh>{mesh});
            using (var t = new Autodesk.Revit.DB.Transaction(doc))
            {
                t.Start(MultiLangManager.GetValue(MultiLangKey.TxtAddSplitLineText));

                // Only the second item of the returned tuple is drawn, and every shape is created
                // inside the one transaction and committed together.
                foreach (var line in lines.Item2)
                {

                    DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel)).SetShape(new List<GeometryObject>{line});

                }


                t.Commit();
            }

            return Result.Succeeded;
        }

      
    }
}
