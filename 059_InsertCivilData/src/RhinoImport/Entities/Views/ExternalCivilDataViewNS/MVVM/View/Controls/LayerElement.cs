/*
 * A node in a tree of layers, with one LayerElement per layer and child nodes held in Items, that
 * a list control binds to through INotifyPropertyChanged. Nodes are linked with AddChild or
 * SetParent, and each node's indentation comes from its depth via CalculateOffset. Choosing a
 * category through SelectedCategoryInstance writes it onto the node's RhinoObject and spreads it
 * down to descendants, or up to ancestors for the custom category. Visibility state is pushed
 * upward by SetShowLayerForParent, which recomputes every ancestor from its children. Search and
 * SearchOnlyChild build filtered copies of the tree without changing the original.
 */
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls
{

    /// <summary>
    /// Each node carries its own RhinoObject, which most members read without a null check, so
    /// RhinoObject must be assigned before category, visibility, file or geometry queries run.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Elemento do treeview due are no fim um rhinoObject que representa o layer
    /// no rhino a partir da estrutura das camadas 
    /// </summary>
    public class LayerElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for SelectedCategoryInstance; the setter does the propagation, and this
        /// field only stores the last value.
        /// </summary>
        private CategoryInstance _selectedCategoryInstance;
        private bool _isVisible;
        /// <summary>
        /// Holds Show, Hide or ByObject; SetShowLayerForParent writes this field directly on the
        /// parent, so those changes raise no PropertyChanged.
        /// </summary>
        private ShowLayerRow _showLayerRow;
        private RhinoObject _rhinoObject;

        /// <summary>
        /// Pai da estrutura
        /// </summary>
        public LayerElement Parent { get; set; } = null;

        /// <summary>
        /// Nivel na estrutura 
        /// </summary>
        public int Level { get; set; } = 0;

        /// <summary>
        /// Offset do layer na estrutura para ser usado na altura das linha
        /// </summary>
        public int LayerElementOffset { get; set; } = 0;

        /// <summary>
        /// está expandido? só ve se tiver filhos
        /// </summary>
        private bool _isExpanded { get; set; } = false;


        /// <summary>
        /// Nome no rhino 
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Filhos
        /// </summary>
        public ObservableCollection<LayerElement> Items { get; set; } = new ObservableCollection<LayerElement>();

        /// <summary>
        /// Parent stays null until AddChild or SetParent links the node; rows start in the Show
        /// state.
        /// </summary>
        public LayerElement(string title)
        {
            Parent = null;
            Title = title;

            ShowLayerRow = ShowLayerRow.Show;
        }

        /// <summary>
        /// Indentation step per tree level, shared by all nodes; CalculateOffset multiplies it by
        /// the depth.
        /// </summary>
        private static int Offset = 12;

        /// <summary>
        /// STE uma categoria pelo nome para aparecer como selecionada na lista
        /// </summary>
        /// <param name="builtCategory">CAtegoria a ser selecionada</param>
        public void SetCategoryByBuiltIn(Autodesk.Revit.DB.BuiltInCategory builtCategory)
        {
            // Does nothing when no grid categories are loaded or none matches; only the first
            // match is applied.
            if (CategoriesForGrid != null && CategoriesForGrid.Count > 0)
            {
                foreach (var cat in CategoriesForGrid)
                {
                    if (cat.BuildInCategory == builtCategory)
                    {
                        // Going through the property setter means the category is also written to
                        // RhinoObject and pushed to the children.
                        SelectedCategoryInstance = cat;
                        OnPropertyChanged(nameof(SelectedCategoryInstance));
                         
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Same as SetCategoryByBuiltIn but matches on the category's Name with ordinal string
        /// equality; no match leaves the selection unchanged.
        /// </summary>
        public void SetCategoryByName(string catName)
        {
            if (CategoriesForGrid != null && CategoriesForGrid.Count > 0)
            {
                foreach (var cat in CategoriesForGrid)
                {
                    if (cat.Name == catName)
                    {
                        SelectedCategoryInstance = cat;
                        OnPropertyChanged(nameof(SelectedCategoryInstance));

                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns this node unchanged, with its whole subtree, when it matches the predicate.
        /// Otherwise it returns a copy that keeps only the children whose own search found
        /// something, or null when nothing below matches.
        /// </summary>
        public LayerElement Search(Func<LayerElement, bool> predicate)
        {
            if (Items == null || Items.Count == 0)
            {
                if (predicate(this))
                {
                    return this;
                }
                else
                    return null;
            }
            else
            {
                if (predicate(this)) return this;

                // Each child is searched recursively, so a match deep in the tree keeps the full
                // chain of ancestors leading to it.
                var childs = Items.Select(i => i.Search(predicate)).Where(i => i != null).ToList();

                if (childs.Any())
                {
                    // MemberwiseClone makes a shallow copy: the clone shares Parent, RhinoObject
                    // and the other references with the original, and only Items is replaced, so
                    // the original tree is left intact.
                    var newell = (LayerElement)MemberwiseClone();
                    newell.Items = new ObservableCollection<LayerElement>(childs);
                    return newell;
                }

                return null;
            }
        }

        /// <summary>
        /// Like Search, but a node with children is never matched by itself and is kept only as a
        /// container; a leaf still matches directly. Below the first level the children use Search,
        /// so a matching inner node there keeps its whole subtree.
        /// </summary>
        public LayerElement SearchOnlyChild(Func<LayerElement, bool> predicate)
        {
            if (Items == null || Items.Count == 0)
            {
                if (predicate(this))
                {
                    return this;
                }
                else
                    return null;
            }
            else
            {
                var childs = Items.Select(i => i.Search(predicate)).Where(i => i != null).ToList();

                if (childs.Any())
                {
                    var newell = (LayerElement)MemberwiseClone();
                    newell.Items = new ObservableCollection<LayerElement>(childs);
                    return newell;
                }

                return null;
            }
        }

        /// <summary>
        /// The categories offered in this node's grid row; SetCategoryByBuiltIn and
        /// SetCategoryByName pick from this list.
        /// </summary>
        public ObservableCollection<CategoryInstance> CategoriesForGrid { get; set; }

        /// <summary>
        /// Categoria usada na lista
        /// </summary>
        public CategoryInstance SelectedCategoryInstance
        {
            get { return _selectedCategoryInstance; }
            // A null value skips all propagation but is still stored, and both notifications are
            // raised.
            set
            {
                if (value != null)
                {
                    // An ordinary category is written to this node and then pushed down to every
                    // descendant through their own setters. The custom category is instead pushed
                    // up through the ancestors.
                    if (value.Name != ExternalCivilDataViewModel.CUSTOM_CATEGORY)
                    {
                        // The flags on RhinoObject change only when the category name actually
                        // differs, so setting the same category again does not mark the object as
                        // changed.
                        if (RhinoObject.RevitCategory != value.Name)
                        {
                            RhinoObject.RevitCategory = value.Name;
                            RhinoObject.IsChanged = true;
                            RhinoObject.ImportAsCategory = true;
                            RhinoObject.ImportAsFamily = false;
                        }

                        foreach (var item in Items)
                        {
                            item.SelectedCategoryInstance = value;
                        }
                    }
                    else
                    {
                        // Setting the parent's property runs this branch again on the parent, so
                        // the custom category climbs until it reaches the root.
                        if (Parent != null)
                        {
                            Parent.RhinoObject.RevitCategory = value.Name;
                            Parent.SelectedCategoryInstance = value;
                        }
                    }
                }
                _selectedCategoryInstance = value;
                OnPropertyChanged(nameof(SelectedCategoryInstance));
                OnPropertyChanged(nameof(RhinoObject));
            }
        }


        /// <summary>
        /// Camada em si no Rhino
        /// </summary>
        public Guid LayerId { get; set; }

        /// <summary>
        /// Está expandido na lista?
        /// </summary>
        public bool IsExpanded
        {
            // Raises PropertyChanged only when the value actually changes.
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        /// Está visivel / habilitado
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public ShowLayerRow ShowLayerRow
        {
            get
            {
                return _showLayerRow;
            }
            // Unlike IsExpanded and IsVisible, this always raises PropertyChanged, even when the
            // value is unchanged.
            set
            {
                _showLayerRow = value;
                OnPropertyChanged(nameof(ShowLayerRow));
            }
        }

        /// <summary>
        /// Objeto do layer no rhino
        /// </summary>
        public RhinoObject RhinoObject
        {
            get
            {
                var rhinoObj = _rhinoObject;
                return rhinoObj;
            }
            set
            {
                _rhinoObject = value;
                OnPropertyChanged(nameof(RhinoObject));
            }
        }

        /// <summary>
        /// Walks up to six levels of descendants and sets this node's own ShowLayerRow for each one
        /// it visits, so the value it ends with comes from the last descendant visited in
        /// depth-first order.
        /// </summary>
        public void SetShowLayerOld()
        {
            foreach (LayerElement layerElement in Items)
            {
                if (layerElement.RhinoObject.IsEnabled && !string.IsNullOrEmpty(layerElement.RhinoObject.Category))
                {
                    ShowLayerRow = ShowLayerRow.Show;
                }
                else
                {
                    ShowLayerRow = ShowLayerRow.Hide;
                }

                foreach (LayerElement layerElement2Level in layerElement.Items)
                {
                    if (layerElement2Level.RhinoObject.IsEnabled && !string.IsNullOrEmpty(layerElement2Level.RhinoObject.Category))
                    {
                        ShowLayerRow = ShowLayerRow.Show;
                    }
                    else
                    {
                        ShowLayerRow = ShowLayerRow.Hide;
                    }

                    foreach (LayerElement layerElement3Lelevl in layerElement2Level.Items)
                    {
                        if (layerElement3Lelevl.RhinoObject.IsEnabled && !string.IsNullOrEmpty(layerElement3Lelevl.RhinoObject.Category))
                        {
                            ShowLayerRow = ShowLayerRow.Show;
                        }
                        else
                        {
                            ShowLayerRow = ShowLayerRow.Hide;
                        }

                        foreach (LayerElement layerElement4Level in layerElement3Lelevl.Items)
                        {
                            if (layerElement4Level.RhinoObject.IsEnabled && !string.IsNullOrEmpty(layerElement4Level.RhinoObject.Category))
                            {
                                ShowLayerRow = ShowLayerRow.Show;
                            }
                            else
                            {
                                ShowLayerRow = ShowLayerRow.Hide;
                            }

                            foreach (LayerElement layerElement5Level in layerElement4Level.Items)
                            {
                                if (layerElement5Level.RhinoObject.IsEnabled && !string.IsNullOrEmpty(layerElement5Level.RhinoObject.Category))
                                {
                                    ShowLayerRow = ShowLayerRow.Show;
                                }
                                else
                                {
                                    ShowLayerRow = ShowLayerRow.Hide;
                                }

                                foreach (LayerElement layerElement6Level in layerElement5Level.Items)
                                {
                                    if (layerElement6Level.RhinoObject.IsEnabled && !string.IsNullOrEmpty(layerElement6Level.RhinoObject.Category))
                                    {
                                        ShowLayerRow = ShowLayerRow.Show;
                                    }
                                    else
                                    {
                                        ShowLayerRow = ShowLayerRow.Hide;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When Items is null or has children, the row state comes from this node's
        /// RhinoObject.IsEnabled. An empty child list instead recomputes the ancestors through
        /// SetShowLayerForParent.
        /// </summary>
        public void SetShowLayer()
        {
            if (Items == null || Items.Count > 0)
            {
                if (RhinoObject.IsEnabled)
                {
                    ShowLayerRow = ShowLayerRow.Show;
                }
                else
                {
                    ShowLayerRow = ShowLayerRow.Hide;
                }
            }
            else
            {
                SetShowLayerForParent();
            }
        }


        /// <summary>
        /// Obtem os ids de todas as camadas aninhadas
        /// </summary>
        /// <returns></returns>
        public List<Guid> GetAllLayerIds()
        {
            // The list is in pre-order: this node's id first, then each child's subtree in Items
            // order.
            var ids = new List<Guid>();

            ids.Add(LayerId);

            foreach (var item in Items)
            {
                var childIds = item.GetAllLayerIds();

                ids.AddRange(childIds);
            }

            return ids;
        }

        /// <summary>
        /// Recomputes the parent's row state from its children, then repeats the step for every
        /// ancestor up to the root. Example: a parent with children Show, Show, Hide gets neither
        /// the all-Show nor the all-Hide result, so it ends up ByObject; with Show, Show, Show it
        /// becomes Show.
        /// </summary>
        public void SetShowLayerForParent()
        {
            int childCount = 0;
            int childCountHide = 0;
            int childCountByObject = 0;

            if (Parent != null)
            {
                foreach (var item in Parent.Items)
                {
                    if (item.ShowLayerRow == ShowLayerRow.Show)
                    {
                        childCount++;
                    }
                    else if (item.ShowLayerRow == ShowLayerRow.Hide)
                    {
                        childCountHide++;
                    }
                    else if (item.ShowLayerRow == ShowLayerRow.ByObject)
                    {
                        childCountByObject++;
                    }
                }

                // These checks run in sequence and later ones overwrite earlier ones. Any ByObject
                // child is later overridden only if every child is Show or every child is Hide,
                // which cannot happen when one of them is ByObject.
                if (childCountByObject > 0)
                {
                    Parent._showLayerRow = ShowLayerRow.ByObject;
                }

                if (childCount == Parent.Items.Count)
                {
                    Parent._showLayerRow = ShowLayerRow.Show;
                }

                if (childCountHide == Parent.Items.Count)
                {
                    Parent._showLayerRow = ShowLayerRow.Hide;
                }

                if (childCountHide != Parent.Items.Count && childCount != Parent.Items.Count)
                {
                    Parent._showLayerRow = ShowLayerRow.ByObject;
                }

                // Recursion stops at the root, whose Parent is null.
                Parent.SetShowLayerForParent();
            }
        }

        /// <summary>
        /// Adiciona um filho na estrutura
        /// </summary>
        /// <param name="childElement"></param>
        public void AddChild(LayerElement childElement)
        {
            // Links both directions so that the upward walks used by CalculateOffset,
            // SetShowLayerForParent and SetParentCategory can reach this node.
            childElement.Parent = this;
            Items.Add(childElement);
        }


        /// <summary>
        /// Tem algum objeto em si que venha desse arquivo
        /// </summary>
        /// <param name="filename">Arquivo</param>
        /// <returns>Retorna se o layer ou algo da sua anidação vem do arquivo</returns>
        public bool HasFilePath(string filename)
        {
            // Depth-first check that stops at the first node whose RhinoObject.FilePath equals the
            // name by ordinal string comparison.
            if (RhinoObject.FilePath == filename) return true;
            else
            {
                foreach (var item in Items)
                {
                    if (item.HasFilePath(filename)) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Remove um filho dos filhos
        /// </summary>
        /// <param name="childElement"></param>
        public void RemoveChild(LayerElement childElement)
        {
            // Clears the back-link even if the child was not in Items.
            childElement.Parent = null;
            Items.Remove(childElement);
        }

        /// <summary>
        /// Calcula o offset a partir da estrutura
        /// </summary>
        public void CalculateOffset()
        {
            // Depth is the number of Parent links up to the root. Example: a grandchild of the
            // root has level 2 and offset 2 * 12 = 24. Parent links must be set first, otherwise
            // every node computes level 0.
            int level = 0;
            LayerElement item = this;

            // Traverse up the hierarchy until a null parent is found
            while (item.Parent != null)
            {
                level++;
                item = item.Parent;
            }

            Level = level;

            LayerElementOffset = Level * Offset;
        }

        /// <summary>
        /// Seta o pai para os filhos
        /// </summary>
        public void SetParent()
        {
            // Only children with no Parent yet are linked, and recursion goes only into them, so a
            // subtree that is already linked is not revisited.
            foreach (var elem in Items)
            {
                if (elem.Parent == null)
                {
                    elem.Parent = this;

                    elem.SetParent();
                }
            }
        }

        /// <summary>
        /// A node counts when its RhinoObject has geometry, or when it has no geometry, is not
        /// visible, is not enabled and has a non-empty Category. The same test is applied to this
        /// node and to descendants down to five levels below it, returning true at the first hit.
        /// </summary>
        public bool HasObjectsWithCeometry()
        {
            // && binds tighter than ||, so this reads as geometry present OR the whole
            // hidden-with-category group.
            if (RhinoObject.GeomObjects != null && RhinoObject.GeomObjects.Count > 0 ||
                   (!RhinoObject.Visisbility && !String.IsNullOrEmpty(RhinoObject.Category) && !RhinoObject.IsEnabled && (RhinoObject.GeomObjects == null ||
                   RhinoObject.GeomObjects.Count == 0)))
            {
                return true;
            }
            else
            {
                foreach (var item in Items)
                {
                    if (item.RhinoObject.GeomObjects != null && item.RhinoObject.GeomObjects.Count > 0 ||
                    (!item.RhinoObject.Visisbility && !String.IsNullOrEmpty(item.RhinoObject.Category) && !item.RhinoObject.IsEnabled && (item.RhinoObject.GeomObjects == null ||
                    item.RhinoObject.GeomObjects.Count == 0)))
                    {
                        return true;
                    }


                    else
                    {
                        foreach (var childItem in item.Items)
                        {
                            if (childItem.RhinoObject.GeomObjects != null && childItem.RhinoObject.GeomObjects.Count > 0 ||
                   (!childItem.RhinoObject.Visisbility && !String.IsNullOrEmpty(childItem.RhinoObject.Category) && !childItem.RhinoObject.IsEnabled && (childItem.RhinoObject.GeomObjects == null ||
                   childItem.RhinoObject.GeomObjects.Count == 0)))
                            {
                                return true;
                            }

                            else
                            {
                                foreach (var child2Item in childItem.Items)
                                {
                                    if (child2Item.RhinoObject.GeomObjects != null && child2Item.RhinoObject.GeomObjects.Count > 0 ||
                           (!child2Item.RhinoObject.Visisbility && !String.IsNullOrEmpty(child2Item.RhinoObject.Category) && !child2Item.RhinoObject.IsEnabled && (child2Item.RhinoObject.GeomObjects == null ||
                           child2Item.RhinoObject.GeomObjects.Count == 0)))
                                    {
                                        return true;
                                    }

                                    else
                                    {
                                        foreach (var child3Item in child2Item.Items)
                                        {
                                            if (child3Item.RhinoObject.GeomObjects != null && child3Item.RhinoObject.GeomObjects.Count > 0 ||
                   (!child3Item.RhinoObject.Visisbility && !String.IsNullOrEmpty(child3Item.RhinoObject.Category) && !child3Item.RhinoObject.IsEnabled && (child3Item.RhinoObject.GeomObjects == null ||
                   child3Item.RhinoObject.GeomObjects.Count == 0)))
                                            {
                                                return true;
                                            }


                                            else
                                            {
                                                foreach (var child4Item in child3Item.Items)
                                                {
                                                    if (child4Item.RhinoObject.GeomObjects != null && child4Item.RhinoObject.GeomObjects.Count > 0 ||
                                                (!child4Item.RhinoObject.Visisbility && !String.IsNullOrEmpty(child4Item.RhinoObject.Category) && !child4Item.RhinoObject.IsEnabled && (child4Item.RhinoObject.GeomObjects == null ||
                                                child4Item.RhinoObject.GeomObjects.Count == 0)))
                                                    {
                                                        return true;
                                                    }

                                                    else
                                                    {
                                                        foreach (var child5Item in child4Item.Items)
                                                        {
                                                            if (child5Item.RhinoObject.GeomObjects != null && child5Item.RhinoObject.GeomObjects.Count > 0 ||
                                                        (!child5Item.RhinoObject.Visisbility && !String.IsNullOrEmpty(child5Item.RhinoObject.Category) && !child5Item.RhinoObject.IsEnabled && (child5Item.RhinoObject.GeomObjects == null ||
                                                        child5Item.RhinoObject.GeomObjects.Count == 0)))
                                                            {
                                                                return true;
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

                // Reached when neither this node nor any descendant within the five checked levels
                // meets the test.
                return false;
            }
        }

        /// <summary>
        /// Writes the name on this node and all its descendants without touching IsChanged, the
        /// import flags or SelectedCategoryInstance, and without raising notifications.
        /// </summary>
        public void SetChildsCategory(string CategoryName)
        {
            this.RhinoObject.RevitCategory = CategoryName;
            foreach (var item in Items)
            {
                item.SetChildsCategory(CategoryName);
            }
        }

        /// <summary>
        /// Updates ancestors only, not this node, walking Parent links to the root.
        /// </summary>
        public void SetParentCategory(string CategoryName)
        {
            if (Parent == null) return;

            Parent.RhinoObject.RevitCategory = CategoryName;

            Parent.SetParentCategory(CategoryName);
        }

        /// <summary>
        /// Replaces each non-empty Items with a new collection ordered by Title using the default
        /// string comparer, then sorts each child's subtree. No PropertyChanged is raised for
        /// Items, so anything still holding the previous collection keeps the old order.
        /// </summary>
        public void SortChilAsc()
        {
            if (Items != null && Items.Count > 0)
            {
                Items = new ObservableCollection<LayerElement>(Items.OrderBy(x => x.Title));

                foreach (var element in Items)
                {
                    element.SortChilAsc();
                }
            }
           
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given; the
        /// setters in this class pass names explicitly with nameof.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
