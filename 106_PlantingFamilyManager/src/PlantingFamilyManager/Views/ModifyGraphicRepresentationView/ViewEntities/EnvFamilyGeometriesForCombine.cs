/*
 * Collects the geometry pieces to be merged into one family. UpdateOrCreateFamilyGeometry turns
 * each list entity and the detail level it is shown at into an EnvFamilyGeometriesForCombine.
 * Repeats of the same non-default entity are merged by switching on more detail-level flags. The
 * collection also snapshots the plan symbol size from ModifyGraphRepresentationViewModel, and,
 * when filled regions apply, the region color and center-mark settings. It also carries an
 * optional image parameter to set.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    /// <summary>
    /// 需要合并以生成族的几何形体信息汇总集合
    /// </summary>
    public class EnvFamilyGeometriesForCombine
    {
        /// <summary>
        /// The parameterless form shows the piece at all three detail levels in a floor plan. The
        /// entity constructor below leaves all three flags false for the caller to set.
        /// </summary>
        public EnvFamilyGeometriesForCombine()
        {
            _viewType = Autodesk.Revit.DB.ViewType.FloorPlan;
            _isShownAtCourse = true;
            _isShownAtMedium = true;
            _isShownAtFine = true;
            
        }

        /// <summary>
        /// 关联DataGrid数据项
        /// </summary>
        public EnvFamilyGeometriesForCombine(EnvViewGeometryEntity envPlantingGeometryEntity, ViewType viewType)
        {
            // The guid and view type are copied for every entity kind; the branches below fill the
            // rest.
            _plantingGeometryGuid = envPlantingGeometryEntity.PlantingGeometryGuid;
            _viewType = viewType;

            // The none check comes first, so a none entry keeps only its guid and view type even
            // if it is also a planting or RPC entity. An entity of any other type keeps only those
            // two values as well, but is not marked as none.
            if (envPlantingGeometryEntity.NoneListItem)
            {
                IsNoneItem = true;
            }
            else if (envPlantingGeometryEntity is EnvPlantingGeometry envPlantingGeometry)
            {
                // FamilyPath gets the environment family path, and RfaPath gets the template path.
                _familyPath = envPlantingGeometry.EnvironmentGeometryPath;
                _rfaPath = envPlantingGeometry.Path;
                _familyName = envPlantingGeometry.Name;
                _defaultGeometry = envPlantingGeometry.IsDefaultGeometry;
            }
            else if (envPlantingGeometryEntity is EnvRPCGeometry envRPCGeometry)
            {
                _isRPC = true;
                _rpcId = envRPCGeometry.RpcId;
                
                // An RPC piece has no file paths; its display name stands in as the family name.
                _familyName = envRPCGeometry.NewExtensionFullName;
            }

        }

        private Guid _plantingGeometryGuid;

        /// <summary>
        /// 存储配景几何实例标识
        /// </summary>
        public Guid PlantingGeometryGuid
        {
            get { return _plantingGeometryGuid; }
            set
            {
                _plantingGeometryGuid = value;
            }
        }

        private string _familyPath;

        /// <summary>
        /// 存储配景几何实例的存储族环境(包含各设置信息)数据文件路径
        /// </summary>
        public string FamilyPath
        {
            get { return _familyPath; }
            set
            {
                _familyPath = value;
            }
        }

        /// <summary>
        /// 是否在粗略级别显示
        /// </summary>
        private bool _isShownAtCourse;

        /// <summary>
        /// 是否在中等级别显示
        /// </summary>
        private bool _isShownAtMedium;

        /// <summary>
        /// 是否在精细级别显示
        /// </summary>
        private bool _isShownAtFine;

        /// <summary>
        /// 视图类型
        /// </summary>
        private ViewType _viewType;

        private string _familyName;

        private string _rfaPath;

        private bool _isRPC;

        private string _rpcId;

        private bool _isNoneItem = false;

        /// <summary>
        /// Copied from IsDefaultGeometry of a planting geometry. This flag is what keeps an item
        /// out of the matching in UpdateOrCreateFamilyGeometry.
        /// </summary>
        private bool _defaultGeometry = false;

        /// <summary>
        /// 是否在粗略级别显示
        /// </summary>
        public bool IsShownAtCourse
        {
            get { return _isShownAtCourse; }
            set { _isShownAtCourse = value; }
        }

        /// <summary>
        /// 是否在中等级别显示
        /// </summary>
        public bool IsShownAtMedium
        {
            get { return _isShownAtMedium; }
            set { _isShownAtMedium = value; }
        }

        /// <summary>
        /// 是否在精细级别显示
        /// </summary>
        public bool IsShownAtFine
        {
            get { return _isShownAtFine; }
            set { _isShownAtFine = value; }
        }

        /// <summary>
        /// 视图类型
        /// </summary>
        public ViewType ViewType
        {
            get { return _viewType; }
            set { _viewType = value; }
        }

        public string FamilyName
        {
            get { return _familyName; }
            set { _familyName = value; }
        }

        public string RfaPath
        {
            get { return _rfaPath; }
            set { _rfaPath = value; }
        }

        public bool IsRPC
        {
            get { return _isRPC; }
            set { _isRPC = value; }
        }

        public string RpcId
        {
            get { return _rpcId; }
            set { _rpcId = value; }
        }

        public bool IsNoneItem
        {
            get { return _isNoneItem; }
            set { _isNoneItem = value; }
        }

        public bool DefaultGeometry
        {
            get { return _defaultGeometry; }
            set { _defaultGeometry = value; }
        }

        /// <summary>A 3D piece of the family.</summary>
        public bool Is3D => !IsNoneItem && ViewType == ViewType.ThreeD;

        /// <summary>A plan piece that is a model family (not an RPC plane).</summary>
        public bool Is2DModel => !IsNoneItem && ViewType == ViewType.FloorPlan && !IsRPC;

        /// <summary>A plan piece that is an RPC image plane.</summary>
        public bool? IsPlane => !IsNoneItem && ViewType == ViewType.FloorPlan && IsRPC;
    }

    public class EnvFamilyGeometriesForCombineCollection
    {
        public EnvFamilyGeometriesForCombineCollection(PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol currentSymbol, ModifyGraphRepresentationViewModel modifyGraphRepresentationViewModel)
        {
            _toCombineList = new List<EnvFamilyGeometriesForCombine>();
            // The size and whether it was set are copied once here as values, so later changes on
            // the view model do not reach this collection.
            _symbolSize = modifyGraphRepresentationViewModel.PlanSymbolSize;
            _isSymbolSizeSetted = modifyGraphRepresentationViewModel.IsPlanSymbolSizeSetted;

            // Without ApplyFilledRegion, FilledRegionCustom stays null, so readers must check for
            // null before using the region settings. When it is built, its ForCombineData is a
            // default piece: floor plan, shown at all detail levels.
            if (modifyGraphRepresentationViewModel.ApplyFilledRegion)
                _filledRegionCustom = new EnvFilledRegionCustom()
                {
                    CenterMarkFilled = modifyGraphRepresentationViewModel.CenterMarkFilled,
                    IsMasking = modifyGraphRepresentationViewModel.IsMasking,
                    CenterMarkSizeInPlan = modifyGraphRepresentationViewModel.CenterMarkSizeInPlan,
                    RevitColor = modifyGraphRepresentationViewModel.RevitColor,
                    SelectedCenterMark = modifyGraphRepresentationViewModel.SelectedCenterMark,
                    ShowCenterMark = modifyGraphRepresentationViewModel.ShowCenterMark,
                    ForCombineData = new EnvFamilyGeometriesForCombine()
                };
        }

        private List<EnvFamilyGeometriesForCombine> _toCombineList;

        private EnvFilledRegionCustom _filledRegionCustom;

        private EnvImageParameter _imageParameterForSet;

        private bool _isSymbolSizeSetted;

        private double _symbolSize;

        /// <summary>
        /// 创建或更新几何形体数据
        /// </summary>
        public void UpdateOrCreateFamilyGeometry(EnvViewGeometryEntity envPlantingGeometryEntity, ViewDetailLevel viewDetailLevel, ViewType viewType)
        {
            // A null entity is ignored. So is one with InitialSymbolGeometry true, such as an
            // entity built from a symbol image; it neither adds nor changes anything.
            if (envPlantingGeometryEntity != null)
            {
                if(envPlantingGeometryEntity.InitialSymbolGeometry == false)
                {
                    // Matching is by guid alone, among items not marked DefaultGeometry, and
                    // ignores view type. A default geometry never matches, so each call for one
                    // adds another item. A repeat under a different view type updates the first
                    // item, which keeps its original ViewType.
                    var existGeometryList = _toCombineList.Where(p => p.DefaultGeometry == false && p.PlantingGeometryGuid == envPlantingGeometryEntity.PlantingGeometryGuid);
                    if (existGeometryList.Any())
                    {
                        var existGeometry = existGeometryList.First();
                        // On a match only the given level is switched on, flags already set stay
                        // set, and Undefined changes nothing here. Example: entity A at Coarse,
                        // then A at Fine, leaves one item with Coarse and Fine true and Medium
                        // false.
                        switch (viewDetailLevel)
                        {
                            case ViewDetailLevel.Coarse:
                                existGeometry.IsShownAtCourse = true;
                                break;
                            case ViewDetailLevel.Medium:
                                existGeometry.IsShownAtMedium = true;
                                break;
                            case ViewDetailLevel.Fine:
                                existGeometry.IsShownAtFine = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        var geometry = new EnvFamilyGeometriesForCombine(envPlantingGeometryEntity, viewType);
                        switch (viewDetailLevel)
                        {
                            // A new item's flags start false, so Undefined is the only case that
                            // shows it at every level; an unlisted level leaves it hidden at all
                            // three.
                            case ViewDetailLevel.Undefined:
                                geometry.IsShownAtCourse = true;
                                geometry.IsShownAtMedium = true;
                                geometry.IsShownAtFine = true;
                                break;
                            case ViewDetailLevel.Coarse:
                                geometry.IsShownAtCourse = true;
                                break;
                            case ViewDetailLevel.Medium:
                                geometry.IsShownAtMedium = true;
                                break;
                            case ViewDetailLevel.Fine:
                                geometry.IsShownAtFine = true;
                                break;
                            default:
                                break;
                        }
                        _toCombineList.Add(geometry);
                    }
                }

            }

        }

        public List<EnvFamilyGeometriesForCombine> ToCombineList
        {
            get { return _toCombineList; }
        }

        public EnvFilledRegionCustom FilledRegionCustom
        {
            get { return _filledRegionCustom; }
            set { _filledRegionCustom = value; }
        }

        /// <summary>
        /// The constructor does not set the image parameter; it stays null until it is assigned.
        /// </summary>
        public EnvImageParameter ImageParameterForSet
        {
            get { return _imageParameterForSet; }
            set
            {
                _imageParameterForSet = value;
            }
        }

        public bool IsSymbolSizeSetted
        {
            get { return _isSymbolSizeSetted; }
            set
            {
                _isSymbolSizeSetted = value;
            }
        }

        /// <summary>
        /// SymbolSize is copied from PlanSymbolSize, and IsSymbolSizeSetted tells whether that size
        /// was set in the view model.
        /// </summary>
        public double SymbolSize
        {
            get { return _symbolSize; }
            set
            {
                _symbolSize = value;
            }
        }
    }
}
