/*
 * Measures the plan extent of a Revit family by opening it as a family document and collecting the
 * bounding boxes of categorised elements in one view. It stores the X span, the Y span and their
 * mean. Each constructor opens the family with EditFamily, runs one of the two private calculators
 * or its own loop over several families, and closes the document without saving. Exceptions raised
 * while measuring are caught and discarded, so a failed measurement leaves the spans at 0 instead
 * of throwing. Spans at or below the application's ShortCurveTolerance are treated as 0.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PlantingFamilyManager;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities
{
    public class EnvBoundingBox
    {
        /// <summary>
        /// The family document opened by EditFamily; the calculators read from it, and the
        /// constructors close it when they finish.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Mean of the X and Y spans when both exist, otherwise the single span that exists; it
        /// stays 0 if nothing was measured.
        /// </summary>
        private double _differXY = 0;
        private double _differX = 0;
        private double _differY = 0;

        /// <summary>
        /// Measures one type of a family: the symbol's name picks the matching family type, so that
        /// type's sizes are the ones measured.
        /// </summary>
        public EnvBoundingBox(FamilySymbol iniFamilySymbol, BBMode bbMode)
        {
            var uiDoc = iniFamilySymbol.Document;
            string familyNameWithType = iniFamilySymbol.Name;

            try
            {
                _doc = uiDoc.EditFamily(iniFamilySymbol.Family);
                // The group is rolled back after measuring, so the change of current type made
                // below never persists in the family document.
                using (TransactionGroup tg = new TransactionGroup(_doc))
                {
                    tg.Start(Properties.Resources.TrGrpGetDimensions);
                    using (Transaction tr = new Transaction(_doc))
                    {
                        tr.Start(Properties.Resources.TrGetDimensions);
                        // With a single type there is nothing to switch; with several, the type
                        // whose name equals the symbol's name is made current before any geometry
                        // is read.
                        if (_doc.FamilyManager.Types.Size > 1)
                        {
                            _doc.FamilyManager.CurrentType = _doc.FamilyManager.Types.Cast<FamilyType>().Where(type => type.Name == familyNameWithType).FirstOrDefault();
                        }
                        tr.Commit();
                    }

                    // Any exception in a calculator is swallowed here, and the spans keep the
                    // values they had, which is 0 when nothing was set.
                    switch (bbMode)
                    {
                        case BBMode.Mode2D:
                            try
                            {
                                Calculate2DBoundingBox();
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        case BBMode.Mode3D:
                            try
                            {
                                Calculate3DBoundingBox();
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        default:
                            break;
                    }
                    tg.RollBack();
                }

            }
            finally
            {
                // Runs even when the work above throws. It closes the family document without
                // saving, but only if EditFamily returned one and it is still valid.
                if (_doc != null)
                {
                    if (_doc.IsValidObject)
                    {
                        _doc.Close(false);
                    }
                }
            }
        }

        /// <summary>
        /// Measures a family with whatever type is current in it. Unlike the symbol constructor it
        /// opens no transaction and has no finally, so the document is closed only when the code
        /// reaches the end.
        /// </summary>
        public EnvBoundingBox(Family iniFamily, BBMode bbMode)
        {
            var doc = iniFamily.Document;
            _doc = doc.EditFamily(iniFamily);
            switch (bbMode)
            {
                case BBMode.Mode2D:
                    try
                    {
                        Calculate2DBoundingBox();
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case BBMode.Mode3D:
                    try
                    {
                        Calculate3DBoundingBox();
                    }
                    catch (Exception)
                    {
                    }
                    break;
                default:
                    break;
            }
            _doc.Close(false);
        }

        /// <summary>
        /// Measures the combined extent of several families in their level floor plans. The minima
        /// and maxima are shared across all families, so the result spans the union of their boxes.
        /// An empty list throws from First.
        /// </summary>
        public EnvBoundingBox(List<Family> families)
        {
            this._differXY = 0;
            this._differX = 0;
            this._differY = 0;

            // All families are taken to belong to the document of the first one, and that
            // document's application also supplies the tolerance used below.
            var uiDoc = families.First().Document;
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            // Each flag records that its extreme moved off its starting sentinel, meaning at least
            // one bounding box contributed to it.
            bool minXFlag = false, minYFlag = false, maxXFlag = false, maxYFlag = false;
            foreach (var symbol in families)
            {
                _doc = uiDoc.EditFamily(symbol);
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(_doc);
                    // The view is the floor plan whose View Type parameter equals the StringLevel
                    // resource; First throws if there is none, and the catch then skips that
                    // family.
                    View view = collector.OfClass(typeof(View)).Cast<View>()
                                      .Where(x => (x.ViewType == ViewType.FloorPlan && x.get_Parameter(BuiltInParameter.VIEW_TYPE).AsString() == Properties.Resources.StringLevel))
                                      .First();
                    collector = new FilteredElementCollector(_doc, view.Id);
                    // Elements without a category, and those whose category name contains '<', are
                    // left out of the extent.
                    List<Element> elements = collector.WhereElementIsNotElementType().Where(x => x.Category != null).Where(x => !x.Category.Name.Contains("<")).ToList();
                    foreach (var element in elements)
                    {
                        BoundingBoxXYZ bb = element.get_BoundingBox(view);
                        if (bb != null)
                        {
                            XYZ max = bb.Max;
                            XYZ min = bb.Min;
                            if (min.X < minX)
                            {
                                minX = min.X;
                                minXFlag = true;
                            }
                            if (min.Y < minY)
                            {
                                minY = min.Y;
                                minYFlag = true;
                            }
                            if (max.X > maxX)
                            {
                                maxX = max.X;
                                maxXFlag = true;
                            }
                            if (max.Y > maxY)
                            {
                                maxY = max.Y;
                                maxYFlag = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Each family document is closed without saving before the next one is opened,
                // whether or not measuring it failed.
                _doc.Close(false);
            }
            // Example: boxes reaching from X -2 to 3 and Y -1 to 1 give DifferX 5, DifferY 2 and
            // DifferXY 3.5. A span no larger than ShortCurveTolerance is reset to 0 but still
            // counted in the mean.
            if (maxXFlag && minXFlag && maxYFlag && minYFlag)
            {
                _differX = Math.Abs(maxX - minX);
                if (_differX <= uiDoc.Application.ShortCurveTolerance) _differX = 0;
                _differY = Math.Abs(maxY - minY);
                if (_differY <= uiDoc.Application.ShortCurveTolerance) _differY = 0;
                _differXY = (_differX + _differY) / 2;
            }
            else if(maxXFlag && minXFlag)
            {
                _differX = Math.Abs(maxX - minX);
                if (_differX <= uiDoc.Application.ShortCurveTolerance) _differX = 0;
                _differXY = _differX;
            }
            else if (maxYFlag && minYFlag)
            {
                _differY = Math.Abs(maxY - minY);
                if (_differY <= uiDoc.Application.ShortCurveTolerance) _differY = 0;
                _differXY = _differY;
            }
        }

        /// <summary>
        /// The public setters let callers overwrite the measured values.
        /// </summary>
        public double DifferXY { get => _differXY; set => _differXY = value; }
        public double DifferX { get => _differX; set => _differX = value; }
        public double DifferY { get => _differY; set => _differY = value; }

        /// <summary>
        /// Uses the same extent logic as the floor-plan measurement, but reads from the 3D view
        /// named by the Stringthreed resource. Only X and Y are compared, so element height does
        /// not affect the result.
        /// </summary>
        private void Calculate3DBoundingBox()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            bool minXFlag = false, minYFlag = false, maxXFlag = false, maxYFlag = false;
            FilteredElementCollector collector = new FilteredElementCollector(_doc);
            View view = collector.OfClass(typeof(View)).Cast<View>()
                                 .Where(x => (x.ViewType == ViewType.ThreeD && x.Name == Properties.Resources.Stringthreed))
                                 .First();
            // Collecting by view id limits the elements to those visible in that view.
            collector = new FilteredElementCollector(_doc, view.Id);
            List<Element> elements = collector.WhereElementIsNotElementType().Where(x => x.Category != null).Where(x => !x.Category.Name.Contains("<")).ToList();
            foreach (var element in elements)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(view);
                if (bb != null)
                {
                    XYZ max = bb.Max;
                    XYZ min = bb.Min;
                    if (min.X < minX)
                    {
                        minX = min.X;
                        minXFlag = true;
                    }
                    if (min.Y < minY)
                    {
                        minY = min.Y;
                        minYFlag = true;
                    }
                    if (max.X > maxX)
                    {
                        maxX = max.X;
                        maxXFlag = true;
                    }
                    if (max.Y > maxY)
                    {
                        maxY = max.Y;
                        maxYFlag = true;
                    }
                }
            }
            if (maxXFlag && minXFlag && maxYFlag && minYFlag)
            {
                _differX = Math.Abs(maxX - minX);
                if (_differX <= _doc.Application.ShortCurveTolerance) _differX = 0;
                _differY = Math.Abs(maxY - minY);
                if (_differY <= _doc.Application.ShortCurveTolerance) _differY = 0;
                _differXY = (_differX + _differY) / 2;
            }
            else if (maxXFlag && minXFlag)
            {
                _differX = Math.Abs(maxX - minX);
                if (_differX <= _doc.Application.ShortCurveTolerance) _differX = 0;
                _differXY = _differX;
            }
            else if (maxYFlag && minYFlag)
            {
                _differY = Math.Abs(maxY - minY);
                if (_differY <= _doc.Application.ShortCurveTolerance) _differY = 0;
                _differXY = _differY;
            }
        }

        /// <summary>
        /// Measures the single open family in its level floor plan, as the multi-family constructor
        /// does for each family. It also requires each element to have a Location, so elements
        /// without one do not widen the extent.
        /// </summary>
        private void Calculate2DBoundingBox()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            bool minXFlag = false, minYFlag = false, maxXFlag = false, maxYFlag = false;
            FilteredElementCollector collector = new FilteredElementCollector(_doc);
            View view = collector.OfClass(typeof(View)).Cast<View>()
                                 .Where(x => (x.ViewType == ViewType.FloorPlan && x.get_Parameter(BuiltInParameter.VIEW_TYPE).AsString() == Properties.Resources.StringLevel))
                                 .First();
            collector = new FilteredElementCollector(_doc, view.Id);
            List<Element> elements = collector.WhereElementIsNotElementType().Where(x => (x.Location != null && x.Category != null)).Where(x => !x.Category.Name.Contains("<")).ToList();
            foreach (var element in elements)
            {
                BoundingBoxXYZ bb = element.get_BoundingBox(view);
                if (bb != null)
                {
                    XYZ max = bb.Max;
                    XYZ min = bb.Min;
                    if (min.X < minX)
                    {
                        minX = min.X;
                        minXFlag = true;
                    }
                    if (min.Y < minY)
                    {
                        minY = min.Y;
                        minYFlag = true;
                    }
                    if (max.X > maxX)
                    {
                        maxX = max.X;
                        maxXFlag = true;
                    }
                    if (max.Y > maxY)
                    {
                        maxY = max.Y;
                        maxYFlag = true;
                    }
                }
            }
            if (maxXFlag && minXFlag && maxYFlag && minYFlag)
            {
                _differX = Math.Abs(maxX - minX);
                if (_differX <= _doc.Application.ShortCurveTolerance) _differX = 0;
                _differY = Math.Abs(maxY - minY);
                if (_differY <= _doc.Application.ShortCurveTolerance) _differY = 0;
                _differXY = (_differX + _differY) / 2;
            }
            else if (maxXFlag && minXFlag)
            {
                _differX = Math.Abs(maxX - minX);
                if (_differX <= _doc.Application.ShortCurveTolerance) _differX = 0;
                _differXY = _differX;
            }
            else if (maxYFlag && minYFlag)
            {
                _differY = Math.Abs(maxY - minY);
                if (_differY <= _doc.Application.ShortCurveTolerance) _differY = 0;
                _differXY = _differY;
            }
        }
    }
}
