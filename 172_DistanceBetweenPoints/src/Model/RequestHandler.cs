/*
 * Runs one measuring session in Revit. It loads a marker family, gets a red dashed Lines
 * subcategory and adjusts the active view so that subcategory shows. It then loops: the user
 * places markers, a model line is drawn between their points, and the points go to the ViewModel
 * for the distance. Each step uses its own Transaction inside one TransactionGroup that Execute
 * rolls back at the end, so the model is left as it was. Fields such as linesCategory,
 * viewVisibilityInfo, lines and secondPoint carry state between the private steps, so setup must
 * run before the loop and the cleanup that reads what setup stored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using DistanceBetweenPoints.Common;
using System;
using System.Collections.Generic;using System.Reflection;
using DistanceBetweenPoints.Common.MultilangManagerNS;
using System.IO;
using System.Linq;
using LicenseManager;

namespace DistanceBetweenPoints.Model
{
    /// <summary>
    /// Revit calls Execute when the paired ExternalEvent is raised, which gives a valid API context
    /// for opening transactions.
    /// </summary>
    public class RequestHandler : IExternalEventHandler
    {
        // Main
        private Document doc;
        private UIDocument uiDoc;
        // Classes
        private ViewModel viewModel;
        /// <summary>
        /// Must be assigned before Execute runs, since mode, counter, distance reporting and
        /// closing the window all go through it.
        /// </summary>
        public ViewModel ViewModel { get => viewModel; set => viewModel = value; }

        // Methods
        private Category linesCategory;
        /// <summary>
        /// Set by ChangingVisibility and read during cleanup to undo the view changes.
        /// </summary>
        private VisibilityInfo viewVisibilityInfo;
        /// <summary>
        /// Lines drawn this session: only the latest in Distance mode, every segment in Chain mode.
        /// They are erased when a prompt is cancelled.
        /// </summary>
        private List<ModelCurve> lines = new List<ModelCurve>();
        private XYZ pointA = XYZ.Zero;
        private XYZ pointB = XYZ.Zero;
        /// <summary>
        /// End point of the last Chain segment, reused as the start of the next segment.
        /// </summary>
        private XYZ secondPoint = XYZ.Zero;
        // Element
        private FamilySymbol system;
        //NewProject
        private UIApplication uiApp;

        public void Execute(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            this.uiDoc = uiApp.ActiveUIDocument;
            this.doc = uiDoc.Document;
            // Starts a license run that ends with Finish on success or Cancel on an exception.
            EnvLicenseManagerProvider.GetInstance().Run(uiApp, Assembly.GetExecutingAssembly().Location);
            // Groups every transaction of the session, so the single RollBack below discards them
            // all: the loaded family, line pattern, subcategory, markers and lines.
            using (var tg = new TransactionGroup(doc))
            {
                tg.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.TransactGrMeasure));
                try
                {
                    FamilyCollection();
                    // A null symbol means the family file was missing or did not load. Measuring
                    // is then skipped, but cleanup still runs.
                    if (system != null)
                    {
                        // Changing
                        linesCategory = GetLinesCategory();
                        viewVisibilityInfo = ChangingVisibility();
                        // Cycle
                        PromptForFamilyInstanceLoop();
                    }

                    EnvLicenseManagerProvider.GetInstance().Finish(uiApp, Assembly.GetExecutingAssembly().Location);
                }
                catch (Exception ex)
                {
                    // Any exception ends the session with the license run cancelled, and the
                    // finally block still cleans up.
                    EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
                }
                finally
                {
                    // Cleanup order: first the markers and the family, then the view is restored
                    // while the subcategory still exists, and only then is the subcategory
                    // deleted.
                    ElementsDeletion();
                    ReturnOldVisibilityMethod(viewVisibilityInfo);
                    DeleteLineStyle();
                    viewModel._window.Close();
                }
                // Rolled back rather than assimilated, so none of the session's changes remain in
                // the model.
                tg.RollBack();
            }
        }

        public string GetName()
        {
            return "DistanceBetweenPoints";
        }
        // Methods
        private void FamilyCollection()
        {
            system = null;
            Data.SetFamilyData(uiApp);
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.Family));
                // Проверяем Семейство и получаем ссылку на FamilySymbol
                system = null;
                if (File.Exists(Data.FamilyFilePath))
                {
                    if (doc.LoadFamily(Data.FamilyFilePath))
                    {
                        // Takes the first symbol of the loaded family. ElementsDeletion removes
                        // the family again at the end.
                        system = new FilteredElementCollector(doc)
                            .OfClass(typeof(FamilySymbol))
                            .Cast<FamilySymbol>()
                            .FirstOrDefault(q => q.FamilyName == Data.FamilyName);
                    }
                    tr.Commit();
                }                
            }          
        }
        private Category GetLinesCategory()
        {
            Autodesk.Revit.DB.Categories cats = doc.Settings.Categories;		
            Category linesCat = cats.get_Item(BuiltInCategory.OST_Lines);		
            // Search for the subcategory of the "Lines" category with a certain name		
            Category existingSubcategory = linesCat.SubCategories		
                .Cast<Category>()		
                .FirstOrDefault(q => q.Name == Data.LineStyleName);
            // If the subcategory exists, return it
            if (existingSubcategory != null)
            {
                return existingSubcategory;
            }
            // Otherwise, create a new subcategory 
            LinePatternElement newLinePatternElement = NewLineTypeMethod();
            
            // The pattern element is created before this transaction starts, in its own committed
            // transaction, because a second Transaction cannot be opened while this one is
            // running.
            using (var tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.LineStyleCreate));
                // The category name always enter in English		
                Category newSubcategory = cats.NewSubcategory(linesCat, Data.LineStyleName);		
                // Lines drawn in this style show pure red, RGB 255, 0, 0.
                newSubcategory.LineColor = new Color(255, 0, 0);		
                // Install the created pattern in the subcategory parameters		
                newSubcategory.SetLinePatternId(newLinePatternElement.Id, GraphicsStyleType.Projection);
                doc.Regenerate();
                tr.Commit();		
                return newSubcategory;
            }
        }
        /// <summary>
        /// Segment lengths are in Revit internal units (feet), and 1/48 ft is 1/4 inch. The repeat
        /// is dash 1/4", space 5/16", dash 5/8", space 5/16": a short dash then a long dash, 1.5
        /// inches per cycle.
        /// </summary>
        private LinePatternElement NewLineTypeMethod()
        {
            LinePatternElement newLinePatternElement;
            using (var tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.TypeLineCreate));
                // Create a pattern, set name and lines size in inches		
                LinePattern newLinePatternInch = new LinePattern("mine_ch");		
                newLinePatternInch.SetSegments(new List<LinePatternSegment>() { 		
                    new LinePatternSegment(LinePatternSegmentType.Dash, 1.0/48),		
                    new LinePatternSegment(LinePatternSegmentType.Space, 1.0/48*1.25),		
                    new LinePatternSegment(LinePatternSegmentType.Dash, 1.0/48*2.5),		
                    new LinePatternSegment(LinePatternSegmentType.Space, 1.0/48*1.25),		
                });		
                // Create a line type based on a pattern		
                newLinePatternElement = LinePatternElement.Create(doc, newLinePatternInch);		
                tr.Commit();
            }
            return newLinePatternElement;
        }
        private VisibilityInfo ChangingVisibility()
        {
            Dictionary<Category, bool> categoryVisibilityDictionary = new Dictionary<Category, bool>();
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.Visibility));
                View view = uiDoc.ActiveView;
                ElementId oldTemplateId = view.ViewTemplateId;
                // Clearing the template lets category visibility be set on the view itself. The
                // old id is kept so ReturnOldVisibilityMethod can reassign it.
                view.ViewTemplateId = ElementId.InvalidElementId;
                Category mainCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
                var mainCategoryHidden = view.GetCategoryHidden(mainCategory.Id);
                // If the whole Lines category is hidden, unhiding it would reveal every line
                // style. So the state of each hideable subcategory is recorded and then hidden,
                // leaving only the measurement subcategory visible.
                if (mainCategoryHidden)
                {
                    view.SetCategoryHidden(mainCategory.Id, false);

                    foreach (Category cat in mainCategory.SubCategories)
                    {
                        if (view.CanCategoryBeHidden(cat.Id))
                        {
                            var hiddenCat = view.GetCategoryHidden(cat.Id);
                            categoryVisibilityDictionary.Add(cat, hiddenCat);
                            view.SetCategoryHidden(cat.Id, true);
                        }
                    }
                    view.SetCategoryHidden(linesCategory.Id, false);
                }
                else
                {
                    // With Lines already visible, only the measurement subcategory needs to be
                    // shown.
                    view.SetCategoryHidden(linesCategory.Id, false);
                }
                tr.Commit();
                return new VisibilityInfo(oldTemplateId, mainCategoryHidden, categoryVisibilityDictionary);
            }
        }
        /// <summary>
        /// Each pass places markers, draws a line, reports the distance and deletes the markers; it
        /// stops once the placed markers do not match the mode's count or placement was
        /// cancelled.
        /// </summary>
        private void PromptForFamilyInstanceLoop()
        {
            while (true)
            {
                // A pass starts only when no marker of the family remains in Generic Models.
                // FamilyInstanceDelete at the end of each pass is what lets the next pass begin.
                bool anyLines = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                 .OfCategory(BuiltInCategory.OST_GenericModel)
                                 .Cast<FamilyInstance>()
                                 .Any(q => q.Symbol.FamilyName == Data.FamilyName);
                if (anyLines == true)
                {
                    break;
                }
                PromptForFamilyInstanceAttempt();
                // Distance mode needs exactly two placed markers and Chain mode one. A different
                // count, or the cancel flag, ends the loop. placedInstances is not used further,
                // because the overload below reads the points again.
                if (!FamilyInstanceCollection(out List<FamilyInstance> placedInstances))
                {
                    break;
                }
                FamilyInstanceCollection();
                AddLine(pointA, pointB);
                // In Chain mode the first pass has A equal to B, so no line is drawn, though the
                // distance call still runs.
                this.ViewModel.CalculateDistanceBPoints(pointA, pointB);
                FamilyInstanceDelete();
                // Counter steers Chain mode: while it is 0, the start point comes from the placed
                // marker instead of secondPoint.
                this.ViewModel.Counter += 1;
            }
        }

        private void PromptForFamilyInstanceAttempt()
        {
            // The flag is set before each prompt and is checked by both the cancel handler and
            // FamilyInstanceCollection.
            Data.IsCancelledByUser = true;
            // Elevation views get a sketch plane through the view origin, normal to the view
            // direction, so markers can be placed in them.
            if (uiDoc.ActiveView.ViewType == ViewType.Elevation)
            {
                CreateSketchPlane(uiDoc.ActiveView);
            }
            try
            {
                // Placement continues until the user presses Esc, which Revit reports as
                // OperationCanceledException. The catch turns that into the normal way out of the
                // prompt.
                uiDoc.PromptForFamilyInstancePlacement(system);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                PromptForFamilyInstanceCancelledByUser();
            }
        }

        private void CreateSketchPlane(View view)
        {
            using (var tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.SketchNew));
                // Create SketchPlane
                Plane plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin);
                SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
                uiDoc.ActiveView.SketchPlane = sketchPlane;
                tr.Commit();
            }
        }

        /// <summary>
        /// Erases the tracked lines when the cancel flag is set, in Distance mode, or in Chain mode
        /// before any pass has completed. The three checks are independent, so more than one can
        /// trigger a deletion pass.
        /// </summary>
        private void PromptForFamilyInstanceCancelledByUser()
        {
            if (Data.IsCancelledByUser)
            {
                CreateSketchPlane(lines.Cast<Element>().ToList());
            }
            if (ViewModel.Mode == Mode.Distance)
            {
                CreateSketchPlane(lines.Cast<Element>().ToList());
            }
            if (ViewModel.Mode == Mode.Chain && ViewModel.Counter == 0)
            {
                CreateSketchPlane(lines.Cast<Element>().ToList());
            }
        }

        /// <summary>
        /// Deletes the given elements in one transaction. Each deletion is wrapped on its own, so
        /// one failing element does not stop the rest.
        /// </summary>
        private void CreateSketchPlane(List<Element> elements)
        {
            using (var tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.SketchDelete));
                foreach (Element element in elements)
                {
                    if (element != null)
                    {
                        try
                        {
                            doc.Delete(element.Id);
                        }
                        catch { }
                    }
                }
            tr.Commit();
            }
        }
        private bool FamilyInstanceCollection(out List<FamilyInstance> familyInstances)
        {
            // Distance mode expects a start marker and an end marker, and Chain mode one new
            // marker per pass.
            int countTests = ViewModel.Mode == Mode.Distance ? 2 : 1;
            // Search total num of placed Family Instances
            familyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                          .OfCategory(BuiltInCategory.OST_GenericModel)
                                          .Cast<FamilyInstance>()
                                          .Where(q => q.Symbol.FamilyName == Data.FamilyName)
                                          .ToList();                                          
            // Checks if the None Family Point cancel existence or not
            if (familyInstances.Count != countTests)
            {
                return false;
            }
            if (Data.IsCancelledByUser == true)
            {
                return false;
            }
            return true;
        }

        private void FamilyInstanceCollection()
        {
            // FamilyInstance чтобы узнать координаты и мы видим, что 2 FamilyInstance всё еще здесь. Свои значения мы заменяем значениями предыдущих.
            // Search and use values of the Family instance's points
            List<FamilyInstance> familyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                              .OfCategory(BuiltInCategory.OST_GenericModel)
                                              .Cast<FamilyInstance>()
                                              .Where(q => q.Symbol.FamilyName == Data.FamilyName)
                                              .ToList();
            if(ViewModel.Mode == Mode.Distance)
            {
                // Called only after FamilyInstanceCollection(out) confirmed the count, so First
                // and Last have elements. A marker without a point location yields a null point.
                pointA = (familyInstances?.First()?.Location as LocationPoint)?.Point;
                pointB = (familyInstances?.Last()?.Location as LocationPoint)?.Point;
            }
            else
            {
                // Chain example with clicks P1, P2, P3. Pass 0 gives A = B = P1, so no line is
                // drawn. Pass 1 gives A = P1 (from secondPoint) and B = P2. Pass 2 gives A = P2
                // and B = P3.
                pointA = ViewModel.Counter == 0 ? (familyInstances?.First()?.Location as LocationPoint)?.Point : secondPoint;
                pointB = (familyInstances?.Last()?.Location as LocationPoint)?.Point;
                secondPoint = pointB;
            }
                
        }
        private void AddLine(XYZ point1, XYZ point2)
        {
            // Add Line element
            ModelCurve modelLine = CreateLine(point1, point2);
            // A null curve means the two points coincided, as on the first Chain pass, and nothing
            // is recorded.
            if(modelLine != null)
            {
                if(ViewModel.Mode == Mode.Distance)
                {
                    // Distance mode keeps only the newest line, so a later cancel erases just that
                    // one.
                    lines = new List<ModelCurve> { modelLine };
                }
                if (ViewModel.Mode == Mode.Chain)
                {
                    lines.Add(modelLine);
                }
            }
        }
        private ModelCurve CreateLine(XYZ point1, XYZ point2)
        {
            // Coincident points cannot form a bound line, so no curve is made.
            if (point1.IsAlmostEqualTo(point2))
            {
                return null;
            }
            ModelCurve modelCurve;
            using(Transaction tr = new Transaction(doc))
            {
                // Failure options are attached before Start so the preprocessor is active when
                // this transaction commits.
                FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
                // Set the preprocessor to catch duplicated line errors
                failOpt.SetFailuresPreprocessor(new Common.ErrorSwallower());
                tr.SetFailureHandlingOptions(failOpt);
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.LineCreate));
                // Create a plane for that line
                var thirdPoint = point1 + XYZ.BasisZ;
                if (thirdPoint.IsAlmostEqualTo(point2))
                {
                    thirdPoint = point1 - XYZ.BasisZ;
                }
                if (IsLine(point1, point2, thirdPoint))
                {
                    thirdPoint = point1 + XYZ.BasisX;
                    if (thirdPoint.IsAlmostEqualTo(point2))
                    {
                        thirdPoint = point1 - XYZ.BasisX;
                    }
                }
                // The plane contains the line because both of its endpoints are among the three
                // defining points.
                Plane plane = Plane.CreateByThreePoints(point1, point2, thirdPoint);
                SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
                modelCurve = doc.Create.NewModelCurve(Line.CreateBound(point1, point2), sketchPlane);
                // Set line style
                Element ls = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle))
                                              .FirstOrDefault(m => m.Name == Data.LineStyleName);
                // The style is found by name among GraphicsStyle elements. If none matches, the
                // curve keeps its default line style.
                if (ls != null)
                {
                    ((CurveElement)modelCurve).LineStyle = (GraphicsStyle)ls;
                }
                tr.Commit();
            }
            return modelCurve;
        }
        private bool IsLine(XYZ SPoint, XYZ EPoint, XYZ Third_point)
        {
            Line line = Line.CreateUnbound(EPoint, Third_point - EPoint);
            // Measures how far SPoint lies from the infinite line through EPoint and Third_point.
            // Under 0.001 ft (about 0.3 mm), the three points count as collinear and could not
            // define a plane.
            double dist = line.Distance(SPoint);
            return (dist < 0.001);

        }
        private void FamilyInstanceDelete()
        {
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.SketchUsless));
                // Delete element before start again
                List<FamilyInstance> familyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                   .Cast<FamilyInstance>()
                                                   .Where(q => q.Symbol.FamilyName == Data.FamilyName)
                                                   .ToList();
                // This search is not limited to Generic Models, so every instance of the family is
                // removed and the next pass starts counting from zero.
                doc.Delete(familyInstances.Select(q => q.Id).ToList());
                doc.Regenerate();
                tr.Commit();
            }
        }
        private void ElementsDeletion()
        {
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.SystemClean));
                // Delete the placed element when the command is completed or cancelled
                List<FamilyInstance> familyInstances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                          .Cast<FamilyInstance>()
                                                          .Where(q => q.Symbol.FamilyName == Data.FamilyName)
                                                          .ToList();
                doc.Delete(familyInstances.Select(q => q.Id).ToList());

                // Delete system Family
                Family family = new FilteredElementCollector(doc).OfClass(typeof(Family))
                                                  .Cast<Family>()
                                                  .FirstOrDefault(q => q.Name == Data.FamilyName);
                if (family != null)
                {
                    // The family is deleted after its instances, removing the marker family from
                    // the project.
                    doc.Delete(family.Id);
                }
                doc.Regenerate();
                tr.Commit();
            }
        }
        private void DeleteLineStyle()
        {
            // There is nothing to delete when no subcategory was obtained. A pre-existing
            // subcategory with the same name that was reused is deleted as well.
            if (linesCategory == null)
            {
                return;
            }
            // Delete the created category when the command is completed
            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.LineStyleDelete));
                doc.Delete(linesCategory.Id);
                tr.Commit();
            }
        }
        private void ReturnOldVisibilityMethod(VisibilityInfo visibilityInfo)
        {
            // Null means the view's visibility was never changed, so it is left as it is.
            if (visibilityInfo == null)
            {
                return;
            }

            using (Transaction tr = new Transaction(doc))
            {
                tr.Start(MultiLangStrings.GetLanguageManagerValue(MultiLangKey.Visibility));
                View view = uiDoc.ActiveView;
                // Return back view template by parameters and don't forget about visibility
                if (!visibilityInfo.TemplateId.Equals(ElementId.InvalidElementId))
                {
                    // If the view had a template, reassigning it is the only restore step taken.
                    view.ViewTemplateId = visibilityInfo.TemplateId;
                }
                else if (!visibilityInfo.IsMainCategoryHidden)
                {
                    // Lines was visible before, so only the measurement subcategory, which had
                    // been unhidden, is hidden again.
                    view.SetCategoryHidden(linesCategory.Id, true);
                }
                else
                {
                    // Lines was hidden before, so each subcategory gets back its recorded state.
                    // Then Lines and the measurement subcategory are hidden again.
                    foreach (KeyValuePair<Category, bool> pair in visibilityInfo.CategoryVisibilityDictionary)
                    {
                        Category cat = pair.Key;
                        bool hiddenCat = pair.Value;
                        view.SetCategoryHidden(cat.Id, hiddenCat);
                    }
                    Category mainCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
                    view.SetCategoryHidden(mainCategory.Id, true);
                    view.SetCategoryHidden(linesCategory.Id, true);
                }
                tr.Commit();
            }
        }
    }
}
