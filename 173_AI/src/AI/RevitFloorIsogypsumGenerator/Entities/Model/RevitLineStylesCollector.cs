/*
 * Lists the line styles that can be applied to a model curve, sorted by category name with the
 * injected comparer. It draws a throwaway unit line on a horizontal sketch plane through the
 * origin inside a transaction that is always rolled back, so the model is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Services;
using Autodesk.Revit.DB;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Model
{
    public class RevitLineStylesCollector : ILineStylesCollector
    {
        private readonly ITransactionFactory transactionFactory;
        private readonly IComparer<string> namesComparer;


        public RevitLineStylesCollector(
            ITransactionFactory transactionFactory,
            IComparer<string> namesComparer)
        {
            this.transactionFactory = transactionFactory;
            this.namesComparer = namesComparer;
        }


        public IEnumerable<GraphicsStyle> FindLineStyles(Document document)
        {
            using (var t = transactionFactory.StartTransaction(document, ResourceNames.FindLineStylesTransactionName, true))
            {
                var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
                var sketchPlane = SketchPlane.Create(document, plane);
                var line = Line.CreateBound(XYZ.Zero, XYZ.BasisX);
                var modelLine = document.Create.NewModelCurve(line, sketchPlane);
                // ToList runs the query before the rollback; left lazy, it would read the
                // temporary line after it had been removed.
                var result = modelLine
                    .GetLineStyleIds()
                    .Select(document.GetElement)
                    .Cast<GraphicsStyle>()
                    .OrderBy(styleName => styleName.GraphicsStyleCategory.Name, namesComparer)
                    .ToList();

                t.RollBack();

                return result;
            }
        }
    }
}
