/*
 * Replaces the Rhino file behind an imported set of Revit elements with a newly picked .3dm file,
 * keeping the import's placement. ReloadFrom reads the current layer tree from the user control
 * and asks RhinoFileChecker whether the file has been loaded. If so, it hands off to Reload. If
 * not, it records the old group's origin and rotations in one transaction, removes the old
 * objects, loads the new file, then reapplies that placement in a second transaction.
 * RecreateGroups swaps each listed group for a copy of a new group placed at the old group's
 * insert point.
 */
using Autodesk.Revit.DB;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using Point = Rhino.Geometry.Point;
using System.IO;
using System.Windows.Forms;
using Line = Autodesk.Revit.DB.Line;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// obj is passed through to Reload, RemoveRhinoObjects and LoadRhinoFile, and usercontrol
        /// supplies the current file path, layer tree and group menu state.
        /// </summary>
        public void ReloadFrom(object obj, RhinoFileControl usercontrol)
        {
            OpenFileDialog filePicker = new OpenFileDialog();
            filePicker.Filter = "3DM (*.3dm)|*.3dm";




            bool result = filePicker.ShowDialog() == DialogResult.OK;


            // Cancelling the dialog leaves every property and the document unchanged.
            if (result == true)

            {
                RhinoFilePath = filePicker.FileName;
                OnPropertyChanged("RhinoFilePath");
               
                


                // These ids, as strings, are gathered from every Rhino object in the current layer
                // tree so RhinoFileChecker can compare them against the file.
                List<string> allrhinoids = new List<string>();
                var rhinolayerlist = usercontrol.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                List<Guid> checked_ids = LayerTreeHelper.GetAllLayersId(rhinolayerlist);
                var robjects = LayerTreeHelper.GetRhinoObjectsFromTree(rhinolayerlist);
                foreach (var robj in robjects)
                {
                    allrhinoids.AddRange(robj.RhinoIds.Select(g => g.ToString()).ToList());
                }



                // The checker gets the path still shown in the control, which is the old file,
                // because RhinoFilePath has already moved to the new pick.
                RhinoFileChecker errorchecker = new RhinoFileChecker(usercontrol.rhinoFilePath.Text, allrhinoids);
                if (errorchecker.HasBeenLoaded())
                {
                    // The old path is kept before the text box is overwritten, because Reload
                    // needs it to find what to replace.
                    string filepath = usercontrol.rhinoFilePath.Text;

                    usercontrol.rhinoFilePath.Text = RhinoFilePath;
                    usercontrol.rhinoFileNameTextBlock.Text = System.IO.Path.GetFileName(RhinoFilePath);
                    this.Reload(obj, usercontrol,filepath);
                    FilePath = RhinoFileName;
                    OnPropertyChanged(nameof(FilePath));
                 
                  
              

                }
                else
                {
                   
                    // Shared-coordinate state and origin come from the first Rhino object only, so
                    // this branch needs at least one object with at least one shape.
                    var currrentsharedstate = robjects.FirstOrDefault().IsSharedCoordinate;
                    var ogpoint = robjects.FirstOrDefault().OriginPoint;
                    // The menu header shows the action the user can take next. A "group" label
                    // means the elements are currently ungrouped, so IsGroup becomes false, and an
                    // "ungroup" label means they are grouped.
                    if (usercontrol.GroupMenu.Header.ToString() == RhinoImport.Translation.Dictionary.menuGroup)
                    {
                        IsGroup = false;
                    }
                    else if (usercontrol.GroupMenu.Header.ToString() == RhinoImport.Translation.Dictionary.menuUngroup)
                    {
                        IsGroup = true;
                    }





                    OnPropertyChanged(nameof(IsGroup));

                    Transaction transaction = new Transaction(_doc);
                    transaction.Start("SettingSurveyPointfromNewFile");
                    // The group holding the first shape stands for the whole import. Its placement
                    // has to be read before RemoveRhinoObjects deletes the elements.
                    Group oldGroup = LocationHelper.GetElementGroup(robjects.FirstOrDefault().Shapes.FirstOrDefault());
                    XYZ oldOriginPoint = null;

                    ElementId oldSymbolId = null;
                    double rotationX_degree = 0;
                    double rotationY_degree = 0;
                    double rotationZ_degree = 0;


                    // With an existing group, the placement is read from its reference point, and
                    // its type id is kept so the type can be deleted after the new group replaces
                    // it.
                    if (oldGroup != null)
                    {

                        var refpoint = Utilities.GetGroupReferencePoint(oldGroup);

                        var pointLocation = (refpoint.Location as LocationPoint);
                        var groupLocation = oldGroup.Location;
                        oldSymbolId = oldGroup.GroupType.Id;
                        oldOriginPoint = pointLocation.Point;


                        LocationHelper.GetRevitRotation(refpoint
    , out rotationX_degree, out rotationY_degree, out rotationZ_degree);
                    }
                    else
                    {
                        // Without a group, a temporary group is built only to read a location
                        // point. It is then ungrouped and its type and reference point are
                        // deleted, and the rotations stay zero.
                        List<ElementId> allelements = new List<ElementId>();
                        foreach (var rs in robjects)
                        {
                            allelements.AddRange(rs.Shapes);
                        }
                        var newGroup = _doc.Create.NewGroup(allelements);
                        newGroup.GroupType.Name = Path.GetFileNameWithoutExtension(usercontrol.rhinoFilePath.Text);
                        var locationGroup = newGroup.Location as LocationPoint;
                        oldOriginPoint = locationGroup.Point;
                        var referencePoint = Utilities.GetGroupReferencePoint(newGroup);
                        newGroup.UngroupMembers();

                        _doc.Delete(newGroup.GroupType.Id);
                        if (referencePoint != null) { _doc.Delete(referencePoint.Id); }

                    }



                    // The transaction must be committed here because RemoveRhinoObjects and
                    // LoadRhinoFile run between the two transactions.
                    transaction.Commit();
                



                    RhinoUnit = new RhinoUnitInstance(robjects.FirstOrDefault().UnitSystem);
                    OnPropertyChanged(nameof(RhinoUnit));
                    RemoveRhinoObjects(usercontrol.rhinoFilePath.Text, obj, true);





                    // The new file is loaded with the old shared-coordinate state and the
                    // previously checked layer ids, so the same layers stay selected.
                    var usercont = LoadRhinoFile(RhinoFilePath, obj, null, currrentsharedstate, checked_ids);
                    var layerlist = usercont.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                    var rhinoobjects = LayerTreeHelper.GetRhinoObjectsFromTree(layerlist);

                    var grform = LocationHelper.GetElementGroup(rhinoobjects.FirstOrDefault().Shapes.FirstOrDefault());






                    transaction.Start();



                    // If the freshly loaded shapes are not already grouped, all of them are
                    // grouped so that one transform can move them together.
                    if (grform == null)
                    {

                        List<ElementId> allelements = new List<ElementId>();
                        foreach (var rs in rhinoobjects)
                        {
                            allelements.AddRange(rs.Shapes);
                        }
                        grform = _doc.Create.NewGroup(allelements);
                        grform.GroupType.Name = Path.GetFileNameWithoutExtension(usercontrol.rhinoFilePath.Text);


                    }

                    var form = grform.Location as LocationPoint;



                    XYZ point = form.Point;

                    // The new group is moved to match the recorded old origin and rotations, which
                    // puts the new file where the old one sat.
                    ApplyTransformToElement(grform, ogpoint, oldOriginPoint, rotationX_degree, rotationY_degree, rotationZ_degree);
                    

                    // When the user had the elements ungrouped, the group used for the transform
                    // is dissolved and its type deleted, leaving loose elements as before.
                    if (IsGroup == false)
                    {
                        var grref = Utilities.GetGroupReferencePoint(grform);

                        if (grform != null)
                        {

                            grform.UngroupMembers();

                            _doc.Delete(grform.GroupType.Id);

                        }

                    }


                    // The old group type is deleted only now, after the new elements are placed,
                    // and only if a group existed at the start.
                    if (oldSymbolId != null)
                    {
                        _doc.Delete(oldSymbolId);
                    }


                    transaction.Commit();
                    FilePath = RhinoFileName;
                    OnPropertyChanged(nameof(FilePath));
                  



                }









            }
        }

        /// <summary>
        /// Does nothing when groups is null or empty, or when newgroup is null. All groups are
        /// assumed to share the first group's type, which is deleted at the end.
        /// </summary>
        public void RecreateGroups( List<Group> groups, Group newgroup)
        {
            if (groups == null || groups.Count == 0 || newgroup == null)
            {
                return;
            }
            else
            {
                

                var grouptype = groups.FirstOrDefault().GroupType;

                var pointform = LocationHelper.GetInsertPoint(newgroup);



                foreach (Group group in groups)
                {
                    // Each copy is offset by this group's insert point minus newgroup's insert
                    // point. For example, newgroup at (10,0,0) and an old group at (15,5,0) give
                    // an offset of (5,5,0), so the copy lands on the old insert point.
                    var groupcurvere = LocationHelper.GetInsertPoint(group);
                    var refpoint = Utilities.GetGroupReferencePoint(group);




                    var refLoc = refpoint.Location;




                    // Rotation is read before the delete, because the reference point may belong
                    // to the group being removed.
                    LocationHelper.GetRevitRotation(refpoint
                        , out double rotationX_degree, out double rotationY_degree, out double rotationZ_degree);

                    // The old group is deleted before the copy is made, so the two never exist
                    // side by side.
                    _doc.Delete(group.Id);




                    ICollection<ElementId> collect = ElementTransformUtils.CopyElement(_doc, newgroup.Id, groupcurvere - pointform);
                    // Only rotation about Z is reapplied, around a vertical axis through the old
                    // insert point. X and Y rotations are read but not used.
                    if (rotationZ_degree != 0)
                    {


                        var ls = Line.CreateBound(groupcurvere, groupcurvere + new XYZ(0, 0, 1));
                        ElementTransformUtils.RotateElement(_doc, collect.FirstOrDefault(), ls, rotationZ_degree);
                    }



                }

                _doc.Delete(grouptype.Id);


            }

        }















    }


}
