/*
 * Creates and removes temporary wireframe DirectShape elements (Generic Model category) in
 * GraphicStylesBL.Doc, and highlights an element in the active view with the user's selection
 * color. CreateDirShape and Delete both use GraphicStylesBL.Doc, so that document must be set
 * before either is called. CreateDirShape also needs GraphicStylesBL.LineStyle to be set.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Main;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Common {
    public static class InterfaceUtils {
        /// <summary>
        /// Wraps one curve in a list so both overloads share a path. A null curve yields
        /// InvalidElementId and leaves the document untouched.
        /// </summary>
        public static ElementId CreateDirShape(Curve curve) {
            if (curve == null)
                return ElementId.InvalidElementId;
            return CreateDirShape(new List<Curve>() { curve });
        }

        /// <summary>
        /// Returns the new element id, or InvalidElementId when the list is null or empty or when
        /// any step throws, since the catch swallows every exception.
        /// </summary>
        public static ElementId CreateDirShape(IList<Curve> curves) {
            if (curves == null || !curves.Any())
                return ElementId.InvalidElementId;
            try {
                var builder = new WireframeBuilder();
                ElementId catId = new ElementId(BuiltInCategory.OST_GenericModel);
                foreach (var curve in curves) {
                    curve.SetGraphicsStyleId(GraphicStylesBL.LineStyle.Id);
                    builder.AddCurve(curve);
                }

                // Не получилось избавиться от транзакции
                if (GraphicStylesBL.Doc.IsModifiable) {
                    var ds = DirectShape.CreateElement(GraphicStylesBL.Doc, catId);
                    ds.SetShape(builder);
                    return ds.Id;
                }
                
                using (var t = new Transaction(GraphicStylesBL.Doc)) {
                    t.Start("Create DirectShape");
                    var ds = DirectShape.CreateElement(GraphicStylesBL.Doc, catId);
                    ds.SetShape(builder);
                    t.Commit();
                    return ds.Id;
                }
            } catch {
                return ElementId.InvalidElementId;
            }
        }

        /// <summary>
        /// Null ids and ids whose element no longer exists are filtered out first. If nothing
        /// remains, no transaction is opened.
        /// </summary>
        public static void Delete(IList<ElementId> ids) {
            var existedIds = ids.Where(id => id != null && GraphicStylesBL.Doc.GetElement(id) != null).ToList();
            if (!existedIds.Any())
                return;
            using (var t = new Transaction(GraphicStylesBL.Doc)) {
                t.Start("Delete elements");
                GraphicStylesBL.Doc.Delete(existedIds);
                t.Commit();
            }
        }

        /// <summary>
        /// Edits the element's existing overrides in the active view rather than replacing them. It
        /// opens no transaction, so the document must already be modifiable.
        /// </summary>
        public static void SetLineStyleForDSElement(Document doc, Element elem) {
            View view = doc.ActiveView;
            OverrideGraphicSettings graphicsSettings = view.GetElementOverrides(elem.Id);
            ElementId id = FindSolidFillPatternId(doc);
            var activeViewColors = GetActiveViewColors(doc);
            if (!id.Equals(ElementId.InvalidElementId)) {
                graphicsSettings.SetSurfaceForegroundPatternId(id);
            }

            graphicsSettings.SetSurfaceForegroundPatternColor(activeViewColors.selectionColor);
            graphicsSettings.SetSurfaceTransparency(90);
            graphicsSettings.SetProjectionLineColor(activeViewColors.selectionColor);
            graphicsSettings.SetProjectionLineWeight(8);

            view.SetElementOverrides(elem.Id, graphicsSettings);
        }

        /// <summary>
        /// Returns the first fill pattern whose pattern is solid, or InvalidElementId when none
        /// exists, in which case the caller keeps the current surface pattern.
        /// </summary>
        private static ElementId FindSolidFillPatternId(Document doc) {
            //Find SolidFill FillPattern  
            var solidFilElem = new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .FirstOrDefault(fpe => fpe.GetFillPattern().IsSolidFill);
            var id = solidFilElem == null ? ElementId.InvalidElementId : solidFilElem.Id;
            return id;
        }

        /// <summary>
        /// The colors come from the application-wide ColorOptions, not from the document or view.
        /// </summary>
        private static (Color selectionColor, Color backgroundColor, bool selectionSemitrasparent)
            GetActiveViewColors(Document doc) {
            (Color selectionColor, Color backgroundColor, bool selectionSemitrasparent) result = (null, null, false);

            result = TakeColorsBefore2021();

            return result;
        }
        private static (Color selectionColor, Color backgroundColor, bool selectionSemitrasparent) TakeColorsBefore2021() {
            var opts = ColorOptions.GetColorOptions();
            var tuple = (opts.SelectionColor, opts.BackgroundColor, opts.SelectionSemitransparent);
            return tuple;
        }
    }
}
