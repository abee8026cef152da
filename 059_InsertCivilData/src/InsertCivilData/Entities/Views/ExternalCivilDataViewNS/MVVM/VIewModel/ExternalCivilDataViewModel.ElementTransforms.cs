/*
 * Reads Rhino layer data from the file controls shown in a WPF window, and moves and rotates Revit
 * elements built from Rhino objects so they follow a reference family instance. Both datagrid
 * readers walk the items of "RhinoFilesListView" and filter them by file path. One flattens the
 * layers into objects through LayerTreeHelper, and the other returns the layers themselves. The
 * transform methods move elements by the difference between a reference location and a stored
 * origin, then rotate them about axes through the new location. Only LoadRhiboObject opens a
 * transaction; the other methods edit _doc directly, so the caller must already have one open.
 */
namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    #region Namespaces
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
    using System.Windows;
    using Line = Autodesk.Revit.DB.Line;
    using LocationPoint = Autodesk.Revit.DB.LocationPoint;
    using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;

    #endregion

    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Collects RhinoObjects from each file control whose path text is non-empty and equals
        /// filename. When filename is null or empty, it collects from all controls with a path. obj
        /// must be a Window, or the cast throws. Controls whose grid has no ItemsSource add
        /// nothing, and results keep list order.
        /// </summary>
        private List<RhinoObject> GetRhinoObjectsFromDatagrid(object obj, string filename = null)
        {
            var OBJList = new List<RhinoObject>();
            var window = (System.Windows.Window)obj;
            var listView = (ListView)window.FindName("RhinoFilesListView");

            foreach (RhinoFileControl rhinoControl in listView.Items)
            {
                if (!string.IsNullOrEmpty(rhinoControl.rhinoFilePath.Text) && (rhinoControl.rhinoFilePath.Text == filename || string.IsNullOrEmpty(filename)))
                {
                    var dataGrid = rhinoControl.RhinoObjectsDatagrid;

                    if (dataGrid.ItemsSource != null)
                    {
                        // Cast throws InvalidCastException if any grid item is not a LayerElement.
                        var layerElements = dataGrid.ItemsSource.Cast<LayerElement>().ToList().ToList();

                        var objFromTree = LayerTreeHelper.GetRhinoObjectsFromTree(layerElements);

                        OBJList.AddRange(objFromTree);
                    }

                }
            }

            return OBJList;
        }
        /// <summary>
        /// Uses the same window lookup and path filter as GetRhinoObjectsFromDatagrid, but returns
        /// the LayerElement rows as they are instead of flattening them into objects.
        /// </summary>
        private List<LayerElement> GetLayersFromDatagrid(object obj, string filename = null)
        {
            var LayerList = new List<LayerElement>();
            var window = (System.Windows.Window)obj;
            var listView = (ListView)window.FindName("RhinoFilesListView");

            foreach (RhinoFileControl rhinoControl in listView.Items)
            {
                if (!string.IsNullOrEmpty(rhinoControl.rhinoFilePath.Text) && (rhinoControl.rhinoFilePath.Text == filename || string.IsNullOrEmpty(filename)))
                {
                    var dataGrid = rhinoControl.RhinoObjectsDatagrid;

                    if (dataGrid.ItemsSource != null)
                    {
                        var layerElements = dataGrid.ItemsSource.Cast<LayerElement>().ToList();

                        LayerList.AddRange(layerElements);

                    }

                }
            }

            return LayerList;
        }


        /// <summary>
        /// Only the translation part of transform is used: it is found as the image of the origin.
        /// A null transform leaves the element untouched. Every path returns shapeId unchanged,
        /// including caught exceptions, so failures are silent.
        /// </summary>
        public ElementId ApplyTransformToElement2(ElementId shapeId, Transform transform, ElementId categoryId,FamilyInstance refPoint)
        {
            if (transform == null) return shapeId;

            try
            {
                Element revitElement = _doc.GetElement(shapeId);

                if (revitElement != null)
                {
                    ElementId oldId = revitElement.Id;

                    XYZ oldInsertPoint = LocationHelper.GetInsertPoint(revitElement);

                    if (revitElement is DirectShape ds)
                    {
                        XYZ originPoint = new XYZ(0, 0, 0); // Origen GCS
                        XYZ newPoint = transform.OfPoint(originPoint);
                        XYZ deltaVector = newPoint - originPoint;

                        // First moving the insert point to the origin makes the net move absolute.
                        // For example, with the insert point at (3,4,0) and the origin mapped to
                        // (10,5,0), the moves are (-3,-4,0) and then (10,5,0), so the point ends
                        // at (10,5,0).
                        ElementTransformUtils.MoveElement(_doc, shapeId, originPoint - oldInsertPoint);
                        ElementTransformUtils.MoveElement(_doc, shapeId, deltaVector);
                    }
                    else
                    {

                        XYZ originPoint = new XYZ(0, 0, 0); // Origen GCS
                        XYZ newPoint = transform.OfPoint(originPoint);
                        XYZ deltaVector = newPoint - originPoint;

                        // Elements other than DirectShape get a relative move only, so their
                        // insert point is shifted by delta and not placed at it.
                        ElementTransformUtils.MoveElement(_doc, shapeId, deltaVector);

                        {
                            // Of the three angles read from refPoint, only the Z angle drives a
                            // rotation here.
                            LocationHelper.GetRevitRotation(refPoint, out var rotationX, out var rotationY, out var rotationZ);

                            if (rotationZ != 0)
                            {
                                // This cast assumes a non-DirectShape element is a FamilyInstance.
                                // Any other type throws into the catch after the move has already
                                // been applied. The vertical axis passes through the element's
                                // moved location, and oldId is the same id as shapeId.
                                var tRefPoint = (FamilyInstance)_doc.GetElement(shapeId);

                                var tLocationPoint = tRefPoint.Location as LocationPoint;

                                XYZ a3 = tLocationPoint.Point;
                                XYZ a4 = tLocationPoint.Point;

                                Line axis = Line.CreateBound(a3, a4 + new XYZ(0, 0, 1));

                                ElementTransformUtils.RotateElement(_doc, oldId, axis, rotationZ);

                            }

                            return shapeId;
                        }
                    }
                }
                return shapeId;
            }
            catch (Exception)
            {
                return shapeId;
            }
        }

        /// <summary>
        /// Matches the category by exact name. With no match, it falls back to the entry whose
        /// BuildInCategory value is -2000151. If neither exists, FirstOrDefault yields null and
        /// reading ElementId throws.
        /// </summary>
        public ElementId FindCategoryByName(string name)
        {

            var buildInCategory = CategoriesList.Where(x => x.Name == name).FirstOrDefault();
            return buildInCategory != null ? buildInCategory.ElementId : CategoriesList.Where(x => (long)x.BuildInCategory == -2000151L).FirstOrDefault().ElementId;
        }

        /// <summary>
        /// Translates by CurrentRefPoint - OriginPoint, then rotates about X, then Y, then Z
        /// through CurrentRefPoint, skipping zero angles. The order matters because 3D rotations do
        /// not commute. For example, with the origin at (0,0,0) and the reference at (5,0,0), the
        /// element shifts 5 along X and every pivot sits at (5,0,0).
        /// </summary>
        public void ApplyTransformToElement(Element element, XYZ OriginPoint, XYZ CurrentRefPoint, double rotX, double rotY, double rotZ)
        {


            XYZ delta = CurrentRefPoint - OriginPoint;

            ElementTransformUtils.MoveElement(_doc, element.Id, delta);

            if (rotX != 0)
            {
                Line axis1 = Line.CreateBound(CurrentRefPoint, CurrentRefPoint + new XYZ(1, 0, 0));
                ElementTransformUtils.RotateElement(_doc, element.Id, axis1, rotX);
            }
            if (rotY != 0)
            {
                Line axis2 = Line.CreateBound(CurrentRefPoint, CurrentRefPoint + new XYZ(0, 1, 0));
                ElementTransformUtils.RotateElement(_doc, element.Id, axis2, rotY);
            }
            if (rotZ != 0)
            {
                Line axis = Line.CreateBound(CurrentRefPoint, CurrentRefPoint + new XYZ(0, 0, 1));
                ElementTransformUtils.RotateElement(_doc, element.Id, axis, rotZ);
            }
        }
        /// <summary>
        /// Applies the same move and XYZ rotation sequence to every shape of the object. The target
        /// is the reference instance's location point and its rotation from LocationHelper. Each
        /// shape gets the same delta, because OriginPoint is not updated here.
        /// </summary>
        public void ApplyTransformToElement(RhinoObject rhinoOBject, FamilyInstance CurrentRefInstance)
        {
            int i = 0;
            foreach (ElementId shapeId in rhinoOBject.Shapes)
            {
                Options op = new Options();
                var geom = CurrentRefInstance.get_Geometry(op);

                Element revitElement = _doc.GetElement(shapeId);

                // Throws if the reference instance has no LocationPoint.
                XYZ nLocation = ((CurrentRefInstance as Element).Location as LocationPoint).Point;

                XYZ dif = nLocation - rhinoOBject.OriginPoint;

                // A shape id that no longer resolves makes revitElement null, and this line then
                // throws.
                ElementTransformUtils.MoveElement(_doc, revitElement.Id, dif);

                LocationHelper.GetRevitRotation(CurrentRefInstance, out var rotationX, out var rotationY, out var rotationZ);

                if (rotationX != 0)
                {
                    Line axis1 = Line.CreateBound(nLocation, nLocation + new XYZ(1, 0, 0));
                    ElementTransformUtils.RotateElement(_doc, revitElement.Id, axis1, rotationX);
                }
                if (rotationY != 0)
                {
                    Line axis2 = Line.CreateBound(nLocation, nLocation + new XYZ(0, 1, 0));
                    ElementTransformUtils.RotateElement(_doc, revitElement.Id, axis2, rotationY);
                }
                if (rotationZ != 0)
                {
                    Line axis = Line.CreateBound(nLocation, nLocation + new XYZ(0, 0, 1));
                    ElementTransformUtils.RotateElement(_doc, revitElement.Id, axis, rotationZ);
                }

                i++;
            }



        }

        /// <summary>
        /// Recreates the object's Revit shapes only when its first shape id is absent or no longer
        /// resolves in _doc. Otherwise it does nothing. Any exception ends in a message box instead
        /// of propagating.
        /// </summary>
        public void LoadRhiboObject(RhinoObject rhinoOBject, FamilyInstance refPoint = null, Rhino.FileIO.File3dm model = null)
        {
            try
            {
                var RhinoFilePath = rhinoOBject.FilePath;
                var ptCentral = rhinoOBject.CentralPoint;

                RhinoToRevitConverter obj = new RhinoToRevitConverter(_doc);

                Transaction trCreateTopography = new Transaction(_doc, "Transform");
                ElementId Shape = rhinoOBject.Shapes.FirstOrDefault();

                bool not_init = false;
                // ElementId is a reference type, so both tests catch an empty Shapes list.
                if (Shape == null || Shape == default(ElementId))
                {
                    not_init = true;
                }
                else
                {
                    var shp = _doc.GetElement(Shape);
                    if (shp == null)
                    {
                        not_init = true;
                    }

                }

                if (not_init)
                {
                    trCreateTopography.Start();
                    try
                    {

                    // Restoration runs inside the transaction so its document edits can be
                    // committed or rolled back together. model is passed through and may be null.
                    obj.RestoreRhinoObjectToRevit(rhinoOBject.FilePath, rhinoOBject.Level, rhinoOBject, rhinoOBject.IsSharedCoordinate, model);


                    var buildInCategory = FindCategoryByName(rhinoOBject.RevitCategory);


                    trCreateTopography.Commit();
                    }
                    finally
                    {
                        // Reached after a successful Commit or after an exception. If Commit was
                        // never reached, the transaction is still Started and is rolled back. The
                        // exception then continues to the outer catch.
                        if (trCreateTopography.GetStatus() == TransactionStatus.Started)
                        {
                            trCreateTopography.RollBack();
                        }
                        trCreateTopography.Dispose();
                    }


                }

            }
            catch (Exception ex)
            {

                // Only the exception message is shown; the error is not rethrown to the caller.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error");
            }
        }
    }
}
