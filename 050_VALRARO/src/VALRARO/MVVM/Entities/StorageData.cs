/*
 * Defines bindable wrappers for Revit items and plain settings records. EnvElevationType,
 * EnvLineStyle, EnvSpotElevationType and EnvViewForUpdate implement INotifyPropertyChanged so a
 * bound control refreshes when a notifying property is set. Each of them has Clone, which gives a
 * separate wrapper with the same values. SerializableXYZ, StorageData and StorageVerticalScaleData
 * are property bags with public parameterless constructors. They keep only doubles, bools, strings
 * and SerializableXYZ points, and they store Revit ids as strings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace VALRARO.MVVM.Entities
{
    /// <summary>
    /// Row item with a name, a string id and a group name, plus two flags that notify bound
    /// controls; Name, Id and GroupName are plain auto-properties, so changing them after binding
    /// raises no PropertyChanged.
    /// </summary>
    public class EnvElevationType : INotifyPropertyChanged
    {
        #region Field

        private bool isRowEnabled;
        private bool isSelectable;

        #endregion

        #region Propreties

        public string Name { get; set; }
        public string Id { get; set; }
        public string GroupName { get; set; }        
        public bool IsRowEnabled
        {
            get => isRowEnabled;
            set
            {
                isRowEnabled = value;
                OnPropertyChanged(nameof(IsRowEnabled));
            }
        }        
        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                isSelectable = value;
                OnPropertyChanged(nameof(IsSelectable));
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor starts a row enabled and selectable; the parameterless one leaves both
        /// flags false and the three strings null.
        /// </summary>
        public EnvElevationType(string name, string id, string groupName)
        {
            this.Name = name;
            this.Id = id;
            this.GroupName = groupName;
            this.IsRowEnabled = true;
            this.IsSelectable = true;
        }
        public EnvElevationType()
        {

        }
        #endregion

        #region Clone

        /// <summary>
        /// Builds a separate wrapper with the same five values, so toggling a flag on the clone
        /// leaves the original row unchanged; the initializer raises PropertyChanged on the new
        /// object, which has no subscribers yet.
        /// </summary>
        public EnvElevationType Clone()
        {
            EnvElevationType clone = new EnvElevationType()
            {
                Id = this.Id,
                Name = this.Name,
                GroupName = this.GroupName,
                IsRowEnabled= this.IsRowEnabled,
                IsSelectable= this.IsSelectable,
            };
            return clone;
        }
        #endregion

        #region INotifyProperties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged is null when nothing is subscribed, and the null-conditional call then
        /// does nothing; callers pass the name with nameof, which matches what CallerMemberName
        /// would supply from a setter.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
    /// <summary>
    /// Bindable id and name of a Revit element; every setter raises PropertyChanged for its own
    /// property.
    /// </summary>
    public class EnvLineStyle : INotifyPropertyChanged
    {        
        #region Field

        private ElementId id;
        private string name;

        #endregion

        public ElementId Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        #region Constructor

        /// <summary>
        /// An empty wrapper holds InvalidElementId and an empty name instead of nulls.
        /// </summary>
        public EnvLineStyle()
        {
            this.id = ElementId.InvalidElementId;
            this.name = string.Empty;
        }

        /// <summary>
        /// Reads Id and Name from the given element straight into the fields, bypassing the
        /// setters, so no PropertyChanged is raised during construction; a null element throws
        /// NullReferenceException.
        /// </summary>
        public EnvLineStyle(Element lineStyle)
        {
            this.id = lineStyle.Id;
            this.name = lineStyle.Name;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Copies Id and Name through the setters into a new wrapper, so later changes to one
        /// wrapper's properties do not affect the other.
        /// </summary>
        public EnvLineStyle Clone()
        {
            var clone = new EnvLineStyle()
            {
                Id = this.Id,
                Name = this.Name
            };
            return clone;
        }

        #endregion

        #region INotifyProperties

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Has the same bindable id-and-name shape as EnvLineStyle, but is built from a
    /// SpotDimensionType.
    /// </summary>
    public class EnvSpotElevationType : INotifyPropertyChanged
    {
        #region Field

        private ElementId id;
        private string name;

        #endregion

        public ElementId Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        #region Constructor

        public EnvSpotElevationType()
        {
            this.id = ElementId.InvalidElementId;
            this.name = string.Empty;
        }

        /// <summary>
        /// Takes the type's Id and Name directly into the fields and raises no notifications.
        /// </summary>
        public EnvSpotElevationType(SpotDimensionType spotElevationType)
        {
            this.id = spotElevationType.Id;
            this.name = spotElevationType.Name;
        }

        #endregion

        #region Clone

        public EnvSpotElevationType Clone()
        {
            EnvSpotElevationType clone = new EnvSpotElevationType()
            {
                Id = this.Id,
                Name = this.Name,
            };
            return clone;
        }

        #endregion

        #region INotifyProperties

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Bindable id and name of a view; it has only the empty constructor, so callers set Id and
    /// Name after creation, and each set notifies.
    /// </summary>
    public class EnvViewForUpdate : INotifyPropertyChanged
    {       
        #region Field

        private ElementId id;
        private string name;

        #endregion

        /// <summary>
        /// View to update
        /// </summary>
        public ElementId Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        #region Constructor

        public EnvViewForUpdate()
        {
            this.id = ElementId.InvalidElementId;
            this.name = string.Empty;
        }

        #endregion

        #region Clone

        public EnvViewForUpdate Clone()
        {
            EnvViewForUpdate clone = new EnvViewForUpdate()
            {
                Id = this.Id,
                Name = this.Name,                
            };
            return clone;
        }

        #endregion

        #region INotifyProperties

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Holds a point's three coordinates as settable doubles with a parameterless constructor, so
    /// the point can sit inside StorageData; ToXYZ builds a new XYZ on each call, and new
    /// SerializableXYZ(new XYZ(1, 2, 3)).ToXYZ() yields a point at (1, 2, 3).
    /// </summary>
    public class SerializableXYZ
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public SerializableXYZ()
        {

        }

        public SerializableXYZ(XYZ point)
        {
            this.X = point.X;
            this.Y = point.Y;
            this.Z = point.Z;
        }

        public XYZ ToXYZ()
        {
            XYZ result = new XYZ(X, Y, Z);
            return result;
        }
    }

    /// <summary>
    /// 存储程序所需的统一数据，其中可序列化的数据用于存档和读取
    /// </summary>
    public class StorageData
    {
        #region JSON_CopyPathWithParameters                     

        // 墙分割面东西截面
        /// <summary>
        /// 是否将墙分割面连接
        /// </summary>
        public bool JoinWallRegions { get; set; }
        public bool CutWallRegionByFrontLine { get; set; }

        // 总高程面尺寸
        /// <summary>
        /// 总高程面前线距离
        /// </summary>
        public double DistanceToFrontLine { get; set; }
        /// <summary>
        /// 总高程面后线距离
        /// </summary>
        public double DistanceToBackLine { get; set; }
        /// <summary>
        /// 是否将建筑基面纳入总高程面
        /// </summary>
        public bool AdjacentCategoryToposurface { get; set; }
        /// <summary>
        /// 是否将拓扑体纳入总高程面
        /// </summary>
        public bool AdjacentCategoryToposolid { get; set; }
        /// <summary>
        /// 是否将楼板纳入总高程面
        /// </summary>
        public bool AdjacentCategoryFloor { get; set; }
        /// <summary>
        /// 是否将屋顶纳入总高程面
        /// </summary>
        public bool AdjacentCategoryRoof { get; set; }
        public bool AdjacentCategoryStairsRamp { get; set; }
        public bool AdjacentCategoryRoad { get; set; }
        public bool AdjacentCategoryHardscape { get; set; }
        public bool AdjacentAnalyzeSurfacesFromLink { get; set; }

        /// <summary>
        /// No constructor initializes this list or SideDetect, so both are null until assigned, and
        /// code reading stored data must allow for that.
        /// </summary>
        public List<SerializableXYZ> LocationSplineControlPoints { get; set; }
        public SerializableXYZ SideDetect { get; set; }
        public double SolidElevation { get; set; }
        /// <summary>
        /// The associated view is kept as an id string and a name rather than a Revit ElementId, so
        /// StorageData holds no Revit objects.
        /// </summary>
        public string AssociatedViewId { get; set; }
        public string AssociatedViewName { get; set; }       

        // 其他
        public bool AlwaysShowThePreviousPhase { get; set; }

        // 分段标高面尺寸
        /// <summary>
        /// 分段标高面是否显示
        /// </summary>
        public bool ShowVerticalScale { get; set; }
        #endregion
        /// <summary>
        /// The empty constructor leaves every property at its default: false, 0 or null.
        /// </summary>
        public StorageData()
        {

        }
    }

    /// <summary>
    /// Carries the vertical scale settings: the step, base level, line style, left and right spot
    /// elevations and spot elevation type. It also repeats StorageData's wall region, adjacency and
    /// display flags and its two distances, but not its spline points, side point, solid elevation
    /// or associated view.
    /// </summary>
    public class StorageVerticalScaleData
    {
        public double VerticalScaleStep { get; set; }
        /// <summary>
        /// Level, line style and spot elevation type are stored as id strings, unlike the ElementId
        /// held by EnvLineStyle and EnvSpotElevationType.
        /// </summary>
        public string VertivalScaleElevationBaseLevelId { get; set; }

        // 设置线样式
        public string VerticalScaleLineStyleId { get; set; }

        // 设置显示高程标注
        public bool VerticalScaleLeftSpotElevation { get; set; }
        public bool VerticalScaleRightSpotElevation { get; set; }

        // 设置高程标注类型
        public string VerticalScaleSpotElevationTypeId { get; set; }

        #region JSON_CopyPathWithParameters                     

        // 墙分割面东西截面
        /// <summary>
        /// 是否将墙分割面连接
        /// </summary>
        public bool JoinWallRegions { get; set; }
        public bool CutWallRegionByFrontLine { get; set; }
        public bool AlwaysShowThePreviousPhase { get; set; }

        // 总高程面尺寸
        /// <summary>
        /// 分段标高面是否显示
        /// </summary>
        public bool ShowVerticalScale { get; set; }
        /// <summary>
        /// 总高程面前线距离
        /// </summary>
        public double DistanceToFrontLine { get; set; }
        /// <summary>
        /// 总高程面后线距离
        /// </summary>
        public double DistanceToBackLine { get; set; }
        /// <summary>
        /// 是否将建筑基面纳入总高程面
        /// </summary>
        public bool AdjacentCategoryToposurface { get; set; }
        /// <summary>
        /// 是否将拓扑体纳入总高程面
        /// </summary>
        public bool AdjacentCategoryToposolid { get; set; }
        /// <summary>
        /// 是否将楼板纳入总高程面
        /// </summary>
        public bool AdjacentCategoryFloor { get; set; }
        /// <summary>
        /// 是否将屋顶纳入总高程面
        /// </summary>
        public bool AdjacentCategoryRoof { get; set; }
        public bool AdjacentCategoryStairsRamp { get; set; }
        public bool AdjacentCategoryRoad { get; set; }
        public bool AdjacentCategoryHardscape { get; set; }
        public bool AdjacentAnalyzeSurfacesFromLink { get; set; }        

        #endregion
        public StorageVerticalScaleData()
        {

        }
    }
}
