/*
 * Holds the state a WPF window binds to while trees and assemblies are picked and filled-region
 * options are chosen. Each property setter raises PropertyChanged, except SelectedViews. Assigning
 * PoolOfPickedElements is the main data path: the setter flattens every assembly instance in the
 * pool into its member elements, looked up in the document passed to the constructor, and
 * republishes the result as the read-only AllPickedElements. The two Switch methods add or drop a
 * blank leading entry in the comment-type and filled-region-type lists. Those lists are
 * ObservableCollections edited in place, so bindings learn of the change through CollectionChanged
 * rather than PropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using TreeAreaOutline.Entities;

namespace TreeAreaOutline.PlantingRegionWPF
{
    public class ViewDataModel : INotifyPropertyChanged
    {
        // fields
        private Document _doc;
        /// <summary>
        /// Picks exactly as the caller assigned them, possibly including assembly instances; the
        /// getter returns this raw list, not the flattened one.
        /// </summary>
        private List<PickedElement> _poolOfPickedElements;
        /// <summary>
        /// Flattened form of the pool, with assemblies replaced by their members. It is assigned
        /// only in the PoolOfPickedElements setter, and the constructor fills the pool field
        /// directly, so this stays null until that setter first runs.
        /// </summary>
        private List<PickedElement> _allPickedElements;

        private bool _pickedElementsCountIsVisible;
        private bool _isPlantingAndAssembliesPickingMode;
        private bool _isCreateAssemblyIsNeeded;
        private bool _isCreateAssembliesIsEnabled;

        private ObservableCollection<EnvRevitType> _filledRegionTypes;
        private EnvRevitType _selectedFilledRegionType;

        private ObservableCollection<EnvCommentType> _typesOfCommentToFilledRegion;
        private EnvCommentType _selectedCommentType;
        private string _customCommentText;

        private List<EnvRevitView> _appliedViews;

        private List<ElementId> _selectedViews;

        private bool? _isShowHolesIsNeeded;

        // Property change notification
        public event PropertyChangedEventHandler? PropertyChanged;

        // Properties
        public List<PickedElement> PoolOfPickedElements
        {
            get => _poolOfPickedElements;
            // Rebuilds the flattened list on every assignment. Example: a pool of [wall W,
            // assembly A with members M1 and M2] yields [W, M1, M2]. Assigning null makes the
            // foreach throw.
            set
            {
                _poolOfPickedElements = value;
                var listOfPickedElements = new List<PickedElement>();

                foreach (var trace in _poolOfPickedElements)
                {
                    // Only one level is expanded: members are appended without checking whether
                    // they are themselves assemblies.
                    if (trace.Element is AssemblyInstance assemblyInstance)
                    {
                        // Each member entry is built fresh, with the element looked up twice by
                        // id, marked as neither filled region nor highlighted, and given no
                        // DirectShape id. Flags on the assembly's own PickedElement are not
                        // carried over to its members.
                        listOfPickedElements.AddRange(assemblyInstance.GetMemberIds()
                            .Select(elementId => new PickedElement()
                            {
                                Element = _doc.GetElement(elementId),
                                ElementId = _doc.GetElement(elementId).Id,
                                IsFilledRegion = false,
                                IsHighlighted = false,
                                DirectShapeId = ElementId.InvalidElementId,
                            }).ToList());
                    }
                    else
                    {
                        // Non-assembly picks keep their original PickedElement instance, flags
                        // included.
                        listOfPickedElements.Add(trace);
                    }
                }

                // Both notifications are needed because AllPickedElements has no setter of its own
                // and changes only here.
                _allPickedElements = listOfPickedElements;
                OnPropertyChanged(nameof(PoolOfPickedElements));
                OnPropertyChanged(nameof(AllPickedElements));
            }
        }

        public List<PickedElement> AllPickedElements => _allPickedElements;

        public bool PickedElementsCountIsVisible
        {
            get => _pickedElementsCountIsVisible;
            set
            {
                _pickedElementsCountIsVisible = value;
                OnPropertyChanged(nameof(PickedElementsCountIsVisible));
            }
        }

        public bool IsPlantingAndAssembliesPickingMode
        {
            get => _isPlantingAndAssembliesPickingMode;
            set
            {
                _isPlantingAndAssembliesPickingMode = value;
                OnPropertyChanged(nameof(IsPlantingAndAssembliesPickingMode));
            }
        }

        public bool IsCreateAssemblyIsNeeded
        {
            get => _isCreateAssemblyIsNeeded;
            set
            {
                _isCreateAssemblyIsNeeded = value;
                OnPropertyChanged(nameof(IsCreateAssemblyIsNeeded));
            }
        }

        public bool IsCreateAssembliesIsEnabled
        {
            get => _isCreateAssembliesIsEnabled;
            set
            {
                _isCreateAssembliesIsEnabled = value;
                OnPropertyChanged(nameof(IsCreateAssembliesIsEnabled));
            }
        }

        public bool? IsShowHolesIsNeeded
        {
            get => _isShowHolesIsNeeded;
            set
            {
                _isShowHolesIsNeeded = value;
                OnPropertyChanged(nameof(IsShowHolesIsNeeded));
            }
        }

        public ObservableCollection<EnvRevitType> FilledRegionTypes
        {
            get => _filledRegionTypes;
            set
            {
                _filledRegionTypes = value;
                OnPropertyChanged(nameof(FilledRegionTypes));
            }
        }

        public EnvRevitType SelectedFilledRegionType
        {
            get => _selectedFilledRegionType;
            set
            {
                _selectedFilledRegionType = value;
                OnPropertyChanged(nameof(SelectedFilledRegionType));
            }
        }

        public ObservableCollection<EnvCommentType> TypesOfCommentToFilledRegion
        {
            get => _typesOfCommentToFilledRegion;
            set
            {
                _typesOfCommentToFilledRegion = value;
                OnPropertyChanged(nameof(TypesOfCommentToFilledRegion));
            }
        }

        public EnvCommentType SelectedCommentType
        {
            get => _selectedCommentType;
            set
            {
                _selectedCommentType = value;
                OnPropertyChanged(nameof(SelectedCommentType));
            }
        }

        public string CustomCommentText
        {
            get => _customCommentText;
            set
            {
                _customCommentText = value;
                OnPropertyChanged(nameof(CustomCommentText));
            }
        }

        public List<EnvRevitView> AppliedViews
        {
            get => _appliedViews;
            set
            {
                _appliedViews = value;
                OnPropertyChanged(nameof(AppliedViews));
            }
        }

        /// <summary>
        /// Unlike the other properties, assigning this raises no PropertyChanged, so bound controls
        /// are not told when the list is replaced.
        /// </summary>
        public List<ElementId> SelectedViews
        {
            get => _selectedViews;
            set => _selectedViews = value;
        }

        // Constructor
        public ViewDataModel(Document doc)
        {
            _doc = doc;
            _poolOfPickedElements = new List<PickedElement>();

            _pickedElementsCountIsVisible = false;
            // Initial modes: planting-and-assembly picking on, assembly creation off but enabled,
            // holes shown.
            _isPlantingAndAssembliesPickingMode = true;
            _isCreateAssemblyIsNeeded = false;
            _isShowHolesIsNeeded = true;
            _isCreateAssembliesIsEnabled = true;

            _filledRegionTypes = new ObservableCollection<EnvRevitType>();

            // Order matters: the first entry (None) becomes the initial selection below. Only the
            // custom-text entry has IsCommentTxtVisible set.
            _typesOfCommentToFilledRegion = new ObservableCollection<EnvCommentType>
            {
                new EnvCommentType()
                {
                    Name = LocalizationHelper.Localize("NoneCommentType"),
                    IsCommentTxtVisible = false,
                    CommentTypeName = CommentTypeName.None,
                },
                new EnvCommentType()
                {
                    Name = LocalizationHelper.Localize("AssemblyCommentType"),
                    IsCommentTxtVisible = false,
                    CommentTypeName = CommentTypeName.AssemblyName,
                },
                new EnvCommentType()
                {
                    Name = LocalizationHelper.Localize("AssemblyParameterCommentType"),
                    IsCommentTxtVisible = false,
                    CommentTypeName = CommentTypeName.AssemblyContentParameter,
                },
                new EnvCommentType()
                {
                    Name = LocalizationHelper.Localize("CustomTextCommentType"),
                    IsCommentTxtVisible = true,
                    CommentTypeName = CommentTypeName.CustomText,
                },
            };
            
            // Selects the None entry. The list was filled just above, so FirstOrDefault cannot
            // return null here.
            _selectedCommentType = _typesOfCommentToFilledRegion.FirstOrDefault()!;

            _customCommentText = string.Empty;

            _appliedViews = new List<EnvRevitView>();

            _selectedViews = new List<ElementId>();
        }

        // Methods
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null) 
            => PropertyChanged?.Invoke
                (this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Switch type of comments to filled regions (Empty, Edit)
        /// </summary>
        public void SwitchCommentTypeMode(bool isEdit)
        {
            // Each call with true inserts another Empty entry at index 0, but each call with false
            // removes at most one. Repeated true calls therefore stack blanks, and clearing them
            // takes as many false calls.
            if (isEdit)
            {
                _typesOfCommentToFilledRegion
                    .Insert(0, new EnvCommentType()
                    {
                        Name = string.Empty,
                        IsCommentTxtVisible = false,
                        CommentTypeName = CommentTypeName.Empty
                    });
            }
            else
            {
                // Removes only when the head is an Empty entry, so a false call with no blank
                // present leaves the list unchanged. First() throws if the collection has been
                // emptied.
                if (_typesOfCommentToFilledRegion.First().CommentTypeName == CommentTypeName.Empty)
                {
                    _typesOfCommentToFilledRegion
                        .RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Swiches filled region types mode (Empty, Edit)
        /// </summary>
        public void SwitchFilledRegionTypesMode(bool isEdit)
        {
            if (isEdit)
            {
                // No blank is added to an empty list, so the placeholder never stands alone.
                // Example: [A, B] becomes [blank, A, B], and a later false call restores [A, B].
                if (_filledRegionTypes.Any())
                {
                    _filledRegionTypes.Insert(0, new EnvRevitType()
                    {
                        Id = ElementId.InvalidElementId,
                        Name = string.Empty,
                    });
                }
            }
            else
            {
                // Count > 1 pairs with the insert rule: a list that holds a placeholder always has
                // at least one real type after it.
                if (_filledRegionTypes.Count > 1)
                {
                    // The placeholder is recognised by both an empty name and InvalidElementId. A
                    // type that has only one of these is not removed.
                    if (_filledRegionTypes.First().Name == string.Empty &&
                        _filledRegionTypes.First().Id == ElementId.InvalidElementId)
                    {
                        _filledRegionTypes.RemoveAt(0);
                    }
                }
            }
        }
    }
}
