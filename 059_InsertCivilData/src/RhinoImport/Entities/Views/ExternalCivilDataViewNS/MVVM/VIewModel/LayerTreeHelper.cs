/*
 * Turns the layers of a Rhino File3dm into a tree of TreeItem/LayerElement nodes for the import
 * view, and answers queries over LayerElement lists built from it. GetAllLayersFromRhino starts at
 * the visible root layers and nests child layers up to eight levels deep. It keeps a root only
 * when some layer in its subtree holds visible, supported geometry. GetRhinoObjectsFromTree walks
 * a LayerElement tree and gathers objects that carry a category. GetAllLayersId and
 * GetLayersByFilePath filter the top-level elements and hand the per-element work to LayerElement.
 * The class holds no state, so its methods can be called in any order.
 */
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using RD = Rhino.DocObjects;
using RG = Rhino.Geometry;
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// Static helper with no fields; each method works only on its arguments.
    /// </summary>
    public static class LayerTreeHelper
    {
        /// <summary>
        /// Get all the Rhino objects with a category from the layer Tree
        /// </summary>
        /// <param name="layers"></param>
        /// <returns>All the Rhino objects</returns>
        public static List<RhinoObject> GetRhinoObjectsFromTree(IList<LayerElement> layers)
        {
           
            // Objects are added in depth-first pre-order, parent before children, so the result
            // keeps the tree's top-to-bottom order.
            List<RhinoObject> rhinoObjects = new List<RhinoObject>();
            foreach (var layer in layers)
            {

                // An element's object is taken only when it exists, has a non-empty Category, and
                // its first id is not already in the RhinoIds of a collected object. Example: if
                // object A with ids {g1, g2} is collected first, a later object B whose first id
                // is g2 is skipped. Only B's first id is checked, so B's other ids are never
                // compared.
                if (layer.RhinoObject != null && !string.IsNullOrEmpty(layer.RhinoObject.Category) && !rhinoObjects.Any(x => x.RhinoIds.Contains(layer.RhinoObject.RhinoIds.FirstOrDefault())))
                {
                    rhinoObjects.Add(layer.RhinoObject);
                }
                // A null or empty Items list is treated as a leaf, so the walk does not go below
                // it.
                if (layer.Items != null && layer.Items.Count > 0)
                {
                    foreach (var layer2 in layer.Items)
                    {

                        // Each deeper level repeats the same three-part test, so an object may be
                        // found at any depth but is kept only once.
                        if (layer2.RhinoObject != null && !string.IsNullOrEmpty(layer2.RhinoObject.Category) && !rhinoObjects.Any(x => x.RhinoIds.Contains(layer2.RhinoObject.RhinoIds.FirstOrDefault())))
                        {
                            rhinoObjects.Add(layer2.RhinoObject);
                        }
                        if (layer2.Items != null && layer2.Items.Count > 0)
                        {
                            foreach (var layer3 in layer2.Items)
                            {
                                // The third level, same test as above.
                                if (layer3.RhinoObject != null && !string.IsNullOrEmpty(layer3.RhinoObject.Category) && !rhinoObjects.Any(x => x.RhinoIds.Contains(layer3.RhinoObject.RhinoIds.FirstOrDefault())))
                                {
                                    rhinoObjects.Add(layer3.RhinoObject);
                                }
                                if (layer3.Items != null && layer3.Items.Count > 0)
                                {
                                    foreach (var layer4 in layer3.Items)
                                    {
                                        // The fourth level, same test as above.
                                        if (layer4.RhinoObject != null && !string.IsNullOrEmpty(layer4.RhinoObject.Category) && !rhinoObjects.Any(x => x.RhinoIds.Contains(layer4.RhinoObject.RhinoIds.FirstOrDefault())))
                                        {
                                            rhinoObjects.Add(layer4.RhinoObject);
                                        }
                                        if (layer4.Items != null && layer4.Items.Count > 0)
                                        {
                                            foreach (var layer5 in layer4.Items)
                                            {
                                                // The fifth level, same test as above.
                                                if (layer5.RhinoObject != null && !string.IsNullOrEmpty(layer5.RhinoObject.Category) && !rhinoObjects.Any(x => x.RhinoIds.Contains(layer5.RhinoObject.RhinoIds.FirstOrDefault())))
                                                {
                                                    rhinoObjects.Add(layer5.RhinoObject);
                                                }
                                                if (layer5.Items != null && layer5.Items.Count > 0)
                                                {
                                                    // The sixth level is the deepest visited. Its Items
                                                    // are never read, so objects nested below it are not
                                                    // collected.
                                                    foreach (var layer6 in layer5.Items)
                                                    {
                                                        if (layer6.RhinoObject != null && !string.IsNullOrEmpty(layer6.RhinoObject.Category) && !rhinoObjects.Any(x => x.RhinoIds.Contains(layer6.RhinoObject.RhinoIds.FirstOrDefault())))
                                                        {
                                                            rhinoObjects.Add(layer6.RhinoObject);
                                                        }
                                                    }

                                                }
                                            }
                                        }

                                    }

                                }

                            }
                        }
                    }
                }
            }
           


            // An empty input list gives an empty result. Elements whose objects all lack a
            // category also add nothing.
            return rhinoObjects;
        }
        /// <summary>
        /// Get All the Rhino Layers and References that have visible objects
        /// </summary>
        /// <param name="model"></param>
        /// <returns>List of Treeitems with all the layers and references</returns>
        public static List<TreeItem> GetAllLayersFromRhino(Rhino.FileIO.File3dm model)
        {
            // One entry per root layer that passes the visibility test below, in AllLayers order.
            List<TreeItem> treeItems = new List<TreeItem>();

            
                // Roots are layers with no parent (ParentLayerId equals Guid.Empty) that are
                // visible. A hidden root is skipped together with its whole subtree.
                var layers = model.AllLayers.Where(x => x.ParentLayerId == Guid.Empty && x.IsVisible).ToList();

                // Collects the distinct layer indexes of objects that are valid, visible and not
                // part of a block definition, and whose geometry is valid and of a listed type.
                // Example: three curves on layer 4 and a mesh on layer 7 give {4, 7}.
                var indexes = model.Objects.Where(x => x.IsValid && !x.Attributes.IsInstanceDefinitionObject && x.Attributes.Visible //So we dont also get blocks
                    && x.Geometry.IsValid
                    && (x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Curve || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Mesh
                    || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Brep || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Extrusion
                    || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Hatch || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Point
                     || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.TextDot || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.TextDot
                     || x.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Annotation))
                    .Select(y => y.Attributes.LayerIndex)
                    .Distinct().ToList();
               
                 var _layers = model.AllLayers.Where(x => indexes.Contains(x.Index) && x.IsVisible)
                .ToList();

                // Ids of visible layers that hold at least one qualifying object. Each tree node
                // is checked against this list to decide whether its root is kept.
                var layerIds = model.AllLayers.Where(x => indexes.Contains(x.Index) && x.IsVisible)
               .Select(y => y.Id)
               .ToList();
            // The full subtree of every root is built first, and the keep-or-drop choice is made
            // only after it is complete.
            foreach (var root in layers)
            {
                // Set true when the root or any descendant down to the eighth level appears in
                // layerIds. Once true, it stays true for this root.
                bool isVisible = false;
                TreeItem t = new TreeItem(root.Name);
                LayerElement item = new LayerElement(root.Name);
                t.IsChecked = true;
                item.LayerId = root.Id;
                // Each node gets a placeholder object with empty Name and Category.
                // GetRhinoObjectsFromTree's category test passes over it unless Category is filled
                // in later.
                item.RhinoObject = new RhinoObject();
                item.RhinoObject.Name = string.Empty;
                item.RhinoObject.Category = string.Empty;
                t.Entity = item;
                t.Children = new List<TreeItem>();
                // The root counts toward the flag only if it directly holds qualifying objects.
                if (layerIds.Contains(root.Id))
                {
                    isVisible = true;
                }

                // Children are found by scanning AllLayers for a matching ParentLayerId. Unlike
                // roots, they are added whether or not they are visible or hold objects.
                var children=model.AllLayers.Where(x => x.ParentLayerId == root.Id).ToList();
                foreach (var child in children)
                {
                    TreeItem t2 = new TreeItem(child.Name);
                    LayerElement item2 = new LayerElement(child.Name);
                    t2.IsChecked = true;
                    item2.LayerId = child.Id;
                    item2.RhinoObject = new RhinoObject();
                    item2.RhinoObject.Name = string.Empty;
                    item2.RhinoObject.Category = string.Empty;
                    t2.Entity = item2;
                    // A child holding qualifying objects makes its whole root visible.
                    if (layerIds.Contains(child.Id))
                    {
                        isVisible = true;
                    }
                    t.Children.Add(t2);
                    // The back link to the parent is set right after the child is attached, so
                    // each node can reach its parent.
                    t2._parent = t;
                    // Grandchildren are found with the same parent-id scan. Each further level
                    // below repeats the build-and-link pattern.
                    var children2 = model.AllLayers.Where(x => x.ParentLayerId == child.Id).ToList();
                    foreach (var child2 in children2)
                    {
                        TreeItem t3 = new TreeItem(child2.Name);
                        LayerElement item3 = new LayerElement(child2.Name);
                        t3.IsChecked = true;
                        item3.LayerId = child2.Id;
                        item3.RhinoObject = new RhinoObject();
                        item3.RhinoObject.Name = string.Empty;
                        item3.RhinoObject.Category = string.Empty;
                        t3.Entity = item3;
                        if (layerIds.Contains(child2.Id))
                        {
                            isVisible = true;
                        }
                        t2.Children.Add(t3);
                        t3._parent = t2;
                        // The fourth level: same node setup, flag check and parent link.
                        var children3 = model.AllLayers.Where(x => x.ParentLayerId == child2.Id).ToList();
                        foreach (var child3 in children3)
                        {
                            TreeItem t4 = new TreeItem(child3.Name);
                            LayerElement item4 = new LayerElement(child3.Name);
                            item4.LayerId = child3.Id;
                            item4.RhinoObject = new RhinoObject();
                            item4.RhinoObject.Name = string.Empty;
                            item4.RhinoObject.Category = string.Empty;
                            t4.Entity = item4;
                            t4.IsChecked = true;
                            if (layerIds.Contains(child3.Id))
                            {
                                isVisible = true;
                            }
                            t3.Children.Add(t4);
                            t4._parent = t3;
                            // The fifth level: same node setup, flag check and parent link.
                            var children4 = model.AllLayers.Where(x => x.ParentLayerId == child3.Id).ToList();
                            foreach (var child4 in children4)
                            {
                                TreeItem t5 = new TreeItem(child4.Name);
                                LayerElement item5 = new LayerElement(child4.Name);
                                item5.LayerId = child4.Id;
                                item5.RhinoObject = new RhinoObject();
                                item5.RhinoObject.Name = string.Empty;
                                item5.RhinoObject.Category = string.Empty;
                                t5.Entity = item5;
                                t5.IsChecked = true;
                                if (layerIds.Contains(child4.Id))
                                {
                                    isVisible = true;
                                }
                                t4.Children.Add(t5);
                                t5._parent = t4;
                                // The sixth level: same node setup, flag check and parent link.
                                var children5 = model.AllLayers.Where(x => x.ParentLayerId == child4.Id).ToList();
                                foreach (var child5 in children5)
                                {
                                    TreeItem t6 = new TreeItem(child5.Name);
                                    LayerElement item6 = new LayerElement(child5.Name);
                                    item6.LayerId = child5.Id;
                                    item6.RhinoObject = new RhinoObject();
                                    item6.RhinoObject.Name = string.Empty;
                                    item6.RhinoObject.Category = string.Empty;
                                    t6.Entity = item6;
                                    t6.IsChecked = true;
                                    if (layerIds.Contains(child5.Id))
                                    {
                                        isVisible = true;
                                    }
                                    t5.Children.Add(t6);
                                    t6._parent = t5;

                                    // The seventh level: same node setup, flag check and parent
                                    // link.
                                    var children6 = model.AllLayers.Where(x => x.ParentLayerId == child5.Id).ToList();

                                    foreach (var child6 in children6)
                                    {
                                        TreeItem t7 = new TreeItem(child6.Name);
                                        LayerElement item7 = new LayerElement(child6.Name);
                                        item7.LayerId = child6.Id;
                                        item7.RhinoObject = new RhinoObject();
                                        item7.RhinoObject.Name = string.Empty;
                                        item7.RhinoObject.Category = string.Empty;
                                        t7.Entity = item7;
                                        t7.IsChecked = true;
                                        if (layerIds.Contains(child6.Id))
                                        {
                                            isVisible = true;
                                        }
                                        t6.Children.Add(t7);
                                        t7._parent = t6;

                                        // The eighth level is the deepest built. Layers below it
                                        // get no node and do not affect isVisible.
                                        var children7 = model.AllLayers.Where(x => x.ParentLayerId == child6.Id).ToList();

                                        foreach (var child7 in children7)
                                        {
                                            TreeItem t8 = new TreeItem(child7.Name);
                                            LayerElement item8 = new LayerElement(child7.Name);
                                            item8.LayerId = child7.Id;
                                            item8.RhinoObject = new RhinoObject();
                                            item8.RhinoObject.Name = string.Empty;
                                            item8.RhinoObject.Category = string.Empty;
                                            t8.IsChecked = true;
                                            t8.Entity = item8;
                                            // Even at the deepest level, a match makes the whole
                                            // root visible.
                                            if (layerIds.Contains(child7.Id))
                                            {
                                                isVisible = true;
                                            }
                                            t7.Children.Add(t8);
                                            t8._parent = t7;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // Example: root R holds nothing, but grandchild G holds a visible curve. G is in
                // layerIds, so R is added with its whole subtree, including empty sibling layers.
                // If nothing in the subtree qualifies, R is dropped.
                if (isVisible)
                {//only add layers with visible objects
                    treeItems.Add(t);
                }
               
            }
           


            // A model with no visible roots, or with no qualifying geometry, gives an empty list.
            return treeItems;
        }
        /// <summary>
        /// Get all the selected layer guids
        /// </summary>
        /// <param name="layers"></param>
        /// <returns></returns>
        public static List<Guid> GetAllLayersId(IList<LayerElement> layers)
        {
            // Ids are appended in input order, and duplicates are not removed.
            List<Guid> ids = new List<Guid>();
            foreach (var item in layers)
            {
                // Only top-level elements with IsVisible true contribute, and each one supplies
                // whatever its GetAllLayerIds returns. A hidden top-level element adds nothing.
                if(item.IsVisible)
                    ids.AddRange(item.GetAllLayerIds());
            }


            // An empty input, or one with no visible elements, gives an empty list.
            return ids;

        }
        /// <summary>
        /// Get all the layerelements which start with the file name
        /// </summary>
        /// <param name="layers"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static List<LayerElement> GetLayersByFilePath(IList<LayerElement> layers, string filepath)
        {
            List<RhinoObject> rhinoObjects = new List<RhinoObject>();
            List<LayerElement> _layers = new List<LayerElement>();
            foreach (var item in layers)
            {
                // Only the top-level elements are tested here; their Items are not searched
                // separately. The match itself is decided by HasFilePath.
                if (item.HasFilePath(filepath))
                {
                    // The matching element instances themselves are returned, not copies, so
                    // changes to them show in the caller's tree.
                    _layers.Add(item);
                }
            }
            

            // Matches come back in input order. The list is empty when nothing matches.
            return _layers;

        }
    }
}
