/*
 * Builds a set of working views in a Revit document, caches them by ViewProjection, and strips the
 * requested view down before handing it out. The set holds a plan, four directional sections, a
 * general section and a 3D view. StartCreation hands out one shared instance per document. The
 * instance GetTempViews builds the views lazily inside a committed transaction. The static
 * GetTempViews then removes templates, filters, annotation and visible elements from the chosen
 * view. Dispose deletes the cached views and clears the shared instance, so the next StartCreation
 * builds the set anew.
 */
using Autodesk.Revit.DB;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Extensions;
using PluginLib.Transact;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FamilyThumbnail.UI.ImageCreation.Utils
{
    using View = Autodesk.Revit.DB.View;

    public class StabViewCreator : IDisposable
    {
        /// <summary>
        /// The one shared instance; StartCreation replaces it, and DeleteTempViews sets it to null.
        /// </summary>
        private static StabViewCreator instance;
        private readonly Document doc;
        /// <summary>
        /// Views by projection; it stays empty until RevitViewBuilder runs, which StartCreation's
        /// reuse check relies on.
        /// </summary>
        private Dictionary<ViewProjection, View> tempViews = new Dictionary<ViewProjection, View>();

        private StabViewCreator(Document doc)
        {
            this.doc = doc;
            tempViews = new Dictionary<ViewProjection, View>();
        }

        /// <summary>
        /// Categories hidden in every prepared view through the temporary-hide step, which
        /// PrepareView then makes permanent.
        /// </summary>
        private static readonly List<ElementId> hiddenCategories = new List<ElementId>()
        {
            new ElementId(BuiltInCategory.OST_Views),
            new ElementId(BuiltInCategory.OST_Levels),
            new ElementId(BuiltInCategory.OST_Sections),
            new ElementId(BuiltInCategory.OST_Viewers),
            new ElementId(BuiltInCategory.OST_CLines),
            new ElementId(BuiltInCategory.OST_Dimensions),
            new ElementId(BuiltInCategory.OST_TextNotes)
        };

        /// <summary>
        /// Must run before the static GetTempViews, which reads the shared instance and yields null
        /// when there is none.
        /// </summary>
        public static StabViewCreator StartCreation(Document doc)
        {
            // The cached instance is replaced when its document is closed, invalid or not the given
            // one, or when its views were never built or one is null.
            if (instance is null || instance.doc?.IsValidObject != true || !instance.doc.Equals(doc) || instance.tempViews.Any() is false || instance.tempViews.Any(tv => tv.Value is null))
            {
                instance = new StabViewCreator(doc);
            }
            return instance;
        }

        public void Dispose()
        {
            DeleteTempViews();
        }

        public View GetTempViews(ViewProjection selectedProjection)
        {
            // The views are rebuilt when the dictionary is empty or every value is null; the
            // indexer below throws KeyNotFoundException for a projection that RevitViewBuilder did
            // not add.
            if(!tempViews.Any() || !tempViews.Any(v => v.Value is not null))
                RevitViewBuilder();
            return tempViews[selectedProjection];     
        }
        /// <summary>
        /// Runs PrepareView on every call, in its own transaction on the view's document.
        /// </summary>
        public static View GetTempViews(ViewProjection selectedViewProjection, Document familySymbolDocument)
        {
            var viewPlan = instance?.GetTempViews(selectedViewProjection);
            PrepareView(viewPlan);

            return viewPlan;
        }

        private void RevitViewBuilder()
        {
            // Creating and renaming views needs an open transaction, and the using declaration
            // keeps it open until the loop finishes.
            using var trans = doc.StartTransaction("RevitViewBuilder", TrAction.Commit);
            tempViews = new Dictionary<ViewProjection, View>();
            foreach (var viewType in new[] { ViewProjection.Top, ViewProjection.Back, ViewProjection.Front, ViewProjection.Left, ViewProjection.Right, ViewProjection.View3D, ViewProjection.Section })
            {
                if (!tempViews.ContainsKey(viewType))
                {
                    // Top, and any projection not matched by an earlier arm, falls through the
                    // discard arm to PlanView.
                    tempViews[viewType] = viewType switch
                    {
                        ViewProjection.Front => DirectionalView(new XYZ(0, -1, 0), "Front"),
                        ViewProjection.Back => DirectionalView(new XYZ(0, 1, 0), "Back"),
                        ViewProjection.Right => DirectionalView(new XYZ(-1, 0, 0), "Right"),
                        ViewProjection.Left => DirectionalView(new XYZ(1, 0, 0), "Left"),
                        ViewProjection.View3D => View3D(),
                        ViewProjection.Section => SectionView("Section"),
                        _ => PlanView(),
                    };
                }
            }
        }

        private View SectionView(string viewName)
        {
            var sectionViewName = "Family Thumbnail " + viewName;
            // An existing view with the same name is reused, so repeated builds in one document
            // create no duplicates and the rename below cannot clash.
            var sectionView = doc.GetCollector<View>().FirstOrDefault(elem => elem.Name == sectionViewName);

            if (sectionView is null)
            {
                var originPoint = StabFamilyCreator.Zero;
                // Worked: BasisX × BasisZ = (0,-1,0) and BasisX × −BasisZ = (0,1,0), so the point
                // is moved along −Y and the line is built along +Y.
                var sectionVector = XYZ.BasisX.CrossProduct(XYZ.BasisZ);
                var boundingSectionVector = XYZ.BasisX.CrossProduct(XYZ.BasisZ.Negate());

                var line = originPoint.MoveXyzByVector(sectionVector, 30)
                    .CreateLineFromPoint(boundingSectionVector, 3);

                sectionView = RevitElementCreator.CreateSectionByLine(doc, line, 100, 40);
                sectionView.Name = sectionViewName;
            }

            return sectionView;
        }

        private View DirectionalView(XYZ normalMoveXyz, string viewName)
        {
            var sectionViewName = "Family Thumbnail " + viewName;
            var sectionView = doc.GetCollector<View>().FirstOrDefault(elem => elem.Name == sectionViewName);

            if (sectionView is null)
            {
                var originPoint = StabFamilyCreator.Zero;
                // For Front, the normal (0,-1,0) gives (0,-1,0) × BasisZ = (-1,0,0), and the
                // negated cross is (1,0,0). The point is moved along −X, then along the normal,
                // and the line is built along +X.
                var sectionVector = normalMoveXyz.CrossProduct(XYZ.BasisZ);
                var boundingSectionVector = normalMoveXyz.CrossProduct(XYZ.BasisZ.Negate());

                var line = originPoint.MoveXyzByVector(sectionVector, 30).MoveXyzByVector(normalMoveXyz, 30)
                    .CreateLineFromPoint(boundingSectionVector, 3);

                sectionView = RevitElementCreator.CreateSectionByLine(doc, line, 100, 40);
                sectionView.Name = sectionViewName;
            }

            return sectionView;
        }

        private View View3D()
        {
            // Any non-template 3D view in the document is reused; a view named "Family Thumbnail"
            // is requested only when none exists.
            var view3D = doc.GetCollector<View3D>().FirstOrDefault(v => !v.IsTemplate);

            if (view3D is null)
                view3D = doc.GetView3D("Family Thumbnail", false);

            return view3D;
        }

        private static void PrepareView(View viewplan)
        {

            if (viewplan is null)
                return;

            // The transaction is opened on the view's own document, because this static method has
            // no instance document.
            using var trans = viewplan.Document.StartTransaction("RevitViewBuilder", TrAction.Commit);
            viewplan.Scale = 100;
            HideToUnscale(viewplan);

            // Collects every element not already hidden in the view, except the view itself. If
            // HideElements throws, the catch lets the category and view-range steps still run.
            var elementIdsToHide = viewplan.Document.GetAllElements()
                .Where(elem => !elem.IsHidden(viewplan))
                .Select(elem => elem.Id)
                .Where(id => id != viewplan.Id)
                .ToList();

            if (elementIdsToHide.Any())
            {
                try
                {
                    viewplan.HideElements(elementIdsToHide);
                }
                catch { }
            }
            try
            {
                // These three calls share one try block, so a failure in one skips the rest.
                // Converting the temporary hide to permanent makes the category hiding persist
                // after the transaction.
                viewplan.get_Parameter(BuiltInParameter.VIEWER_MODELS_OTHER_CATEGORIES).Set(0);
                viewplan.HideCategoriesTemporary(hiddenCategories);
                viewplan.ConvertTemporaryHideIsolateToPermanent();
            }

            catch
            {
            }
            try
            {
                // Clearing the view range is attempted on every view type; any exception it raises
                // is caught.
                var viewRangeParam = viewplan.get_Parameter(BuiltInParameter.PLAN_VIEW_RANGE);
                viewRangeParam.Set(ElementId.InvalidElementId);

            }

            catch { }

        }

        /// <summary>
        /// The view template is removed first, because a template would govern the properties
        /// changed afterwards. Then the filters are removed, and every annotation category that the
        /// view lets be hidden and that is still shown gets hidden.
        /// </summary>
        private static void HideToUnscale(View view)
        {
            if (view is null)
                return;

            if (!view.ViewTemplateId.Equals(ElementId.InvalidElementId))
            {
                view.ViewTemplateId = ElementId.InvalidElementId;
            }
            // clear filters
            view.GetFilters().ForEach(view.RemoveFilter);

            try
            {
                // Only categories whose visibility this view allows changing are touched; any
                // error is logged and does not stop PrepareView.
                view.Document.Settings.Categories.Cast<Category>()
                    .Where(cat => cat.CategoryType == CategoryType.Annotation && view.CanCategoryBeHidden(cat.Id))
                    .Where(cat => !view.GetCategoryHidden(cat.Id))
                    .ForEach(cat => view.SetCategoryHidden(cat.Id, true));
            }

            catch (Exception e)
            {
                Log.LogError(e, string.Empty);
            }
        }

        private View PlanView()
        {
            // Any non-template plan in the document is reused; otherwise a floor plan is created
            // on the level with the lowest elevation.
            var planView = doc.GetCollector<ViewPlan>().FirstOrDefault(viewPlan => !viewPlan.IsTemplate);

            if (
                planView is null
                )
            {
                // Holds the lowest Level itself, not its id.
                var levelId = doc.GetCollector<Level>().OrderBy(l => l.Elevation).FirstOrDefault();

                var viewFamily =
                    doc.GetCollector<ViewFamilyType>()
                        .FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan);
                planView = ViewPlan.Create(doc, viewFamily.Id, levelId.Id);
                planView.Name = "Family Thumbnail";
            }

            if (planView is ViewPlan planTempView)
            {
                SetViewRange(planTempView);
            }

            return planView;
        }

        /// <summary>
        /// Sets the cut, bottom and view-depth planes to Unlimited, so the plan's depth is not
        /// bounded by level heights. An error is logged and leaves the range unchanged.
        /// </summary>
        public static void SetViewRange(ViewPlan viewPlan)
        {
            try
            {
                var range = viewPlan.GetViewRange();
                range.SetLevelId(PlanViewPlane.CutPlane, PlanViewRange.Unlimited);
                range.SetLevelId(PlanViewPlane.BottomClipPlane, PlanViewRange.Unlimited);
                range.SetLevelId(PlanViewPlane.ViewDepthPlane, PlanViewRange.Unlimited);
                viewPlan.SetViewRange(range);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, string.Empty);
            }
        }

        private void DeleteTempViews()
        {
            try
            {
                // All deletions share one committed transaction. If opening it throws, the shared
                // instance is not cleared.
                using var trans = doc.StartTransaction("Delete Family Temp Views", TrAction.Commit);
                tempViews.Values.ForEach(DeleteView);
                instance = null;
            }

            catch (Exception e)
            {
                Log.LogError(e, string.Empty);
            }


        }

        private void DeleteView(View view)
        {
            try
            {
                // Each view is deleted on its own, so one failed deletion does not stop the
                // others.
                doc?.Delete(view.Id);
            }
            catch (Exception)
            {
            }
        }
    }
}
