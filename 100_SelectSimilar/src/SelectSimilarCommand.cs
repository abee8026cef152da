/*
 * Extends the user's current Revit selection with every element that counts as similar to each
 * selected element, then writes the combined id list back to the selection. Execute stores the
 * selection and document for MainCommand to use, and brackets the work with the license manager:
 * Run first, then Finish on success, or Cancel and a Cancelled result if anything throws.
 * MainCommand matches curve elements by line style and curve class group, topography surfaces by
 * material, and all other elements by exact runtime class plus type id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LicenseManager;
using Exception = System.Exception;

namespace SelectSimilar
{
    [Transaction(TransactionMode.Manual)]
    public class SelectSimilarCommand : IExternalCommand
    {
        private Selection _selection;
        private Document _doc;

        /// <summary>
        /// Curve classes that count as similar to a selected model curve.
        /// </summary>
        private readonly List<System.Type>
            _modelLinesTypes = new List<System.Type>
            {
                typeof(ModelLine),
                typeof(ModelArc),
                typeof(ModelNurbSpline),
                typeof(ModelEllipse),
                typeof(ModelHermiteSpline)
            };

        /// <summary>
        /// Curve classes that count as similar to a selected detail curve.
        /// </summary>
        private readonly List<System.Type> _detailLinesTypes = new List<System.Type>
        {
            typeof(DetailLine),
            typeof(DetailArc),
            typeof(DetailNurbSpline),
            typeof(DetailEllipse)
        };

        /// <summary>
        /// When true, a selected detail curve also matches model curves of the same line style; a
        /// selected model curve still matches only model curve classes.
        /// </summary>
        private const bool AreDetailWithModelLinesTogether = false;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result result = Result.Succeeded;
            EnvLicenseManagerProvider.GetInstance().Run(commandData.Application, Assembly.GetExecutingAssembly().Location);
            try
            {
                UIDocument uiDoc = commandData.Application.ActiveUIDocument;
                _selection = uiDoc.Selection;
                _doc = uiDoc.Document;
                
                MainCommand();
                EnvLicenseManagerProvider.GetInstance().Finish(commandData.Application, Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception)
            {
                // Any exception from the selection work or from Finish ends here, so the command
                // reports Cancelled instead of Succeeded.
                EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application, Assembly.GetExecutingAssembly().Location);
                result = Result.Cancelled;
            }
            return result;
        }

        private void MainCommand()
        {
            List<ElementId> ids = _selection.GetElementIds().ToList();
            // The loop enumerates the original list, because each Concat(...).ToList() assigns a
            // new list to ids; elements added as matches are therefore not expanded again.
            foreach (var el in ids)
            {
                var element = _doc.GetElement(el);
                switch (element)
                {
                    case CurveElement selectedCurve:
                        ids = ids.Concat(GetSimilarCurveElements(selectedCurve)).ToList();
                        break;
                    case TopographySurface selectedSurface:
                    {
                        var materialId = selectedSurface.MaterialId;
                        var similarSurfacesListByMaterial = new FilteredElementCollector(_doc)
                            .WhereElementIsNotElementType()
                            .OfClass(typeof(TopographySurface))
                            .Cast<TopographySurface>()
                            .Where(x => x.MaterialId.Equals(materialId))
                            .Select(s => s.Id).ToList();
                        ids = ids.Concat(similarSurfacesListByMaterial).ToList();
                        break;
                    }
                    default:
                    {
                        // Spatial elements are collected through their base class, and the Where
                        // then keeps only the same runtime class, so a selected room matches only
                        // rooms with the same type id.
                        var typeId = element.GetTypeId();
                        var elementsByType = new FilteredElementCollector(_doc)
                            .WhereElementIsNotElementType()
                            .OfClass(element is SpatialElement ? typeof(SpatialElement) : element.GetType())
                            .Where(x => x.GetType() == element.GetType() && x.GetTypeId().Equals(typeId))
                            .Select(s => s.Id).ToList();
                        ids = ids.Concat(elementsByType).ToList();
                        break;
                    }
                }
            }

            // The selected ids come first, followed by all matches in loop order.
            _selection.SetElementIds(ids);
        }

        /// <summary>
        /// A curve that is neither a detail nor a model curve leaves usedLineTypes empty, so the
        /// result is empty. Matching needs the same line style id and a runtime class that is in
        /// the chosen list.
        /// </summary>
        private List<ElementId> GetSimilarCurveElements(CurveElement selectedCurve)
        {
            var usedLineTypes = new List<System.Type>();
            if (selectedCurve is DetailCurve)
            {
                if (AreDetailWithModelLinesTogether)
                {
                    usedLineTypes = _detailLinesTypes.Concat(_modelLinesTypes).ToList();
                }
                else
                    usedLineTypes = _detailLinesTypes;
            }
            else if (selectedCurve is ModelCurve)
            {
                usedLineTypes = _modelLinesTypes;
            }

            var searchedLineStyleId = selectedCurve.LineStyle.Id;
            var similarCurveElementsListByLty = new FilteredElementCollector(_doc)
                .OfClass(typeof(CurveElement))
                .WhereElementIsNotElementType()
                .Cast<CurveElement>()
                .Where(x =>
                    x.LineStyle.Id.Equals(searchedLineStyleId) && usedLineTypes.Contains(x.GetType()))
                .Select(s => s.Id).ToList();
            return similarCurveElementsListByLty;
        }  
    }
}
