/*
 * Base entry for a row of the geometry list, shared by planting and RPC geometries. It holds a
 * guid that links the row to combine entries, a display image and name, a none-row flag, a sort
 * index and a flag for the initial symbol geometry. Only GeometryImage and NewExtensionFullName
 * raise PropertyChanged.
 */
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvParameters;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvViewGeometryEntity : INotifyPropertyChanged
    {
        public EnvViewGeometryEntity()
        {
            _plantingGeometryGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Entries built from a symbol image are flagged as the initial symbol geometry, which
        /// UpdateOrCreateFamilyGeometry skips. Unlike the parameterless constructor, this one
        /// assigns no new guid.
        /// </summary>
        public EnvViewGeometryEntity(ImageSource symbolImage)
        {
            _geometryImage = symbolImage;
            _initialSymbolGeometry = true;
        }

        private Guid _plantingGeometryGuid;

        private ImageSource _geometryImage;

        private string _newExtensionFullName;

        private bool _noneListItem=false;

        private int _sortIndexList = 1;

        private bool _initialSymbolGeometry = false;

        /// <summary>
        /// 每个配景几何实例形体唯一标识符
        /// </summary>
        public Guid PlantingGeometryGuid
        {
            get { return _plantingGeometryGuid; }
            set { _plantingGeometryGuid = value; }
        }

        /// <summary>
        /// 用于DataGrid显示的几何图形图片
        /// </summary>
        public ImageSource GeometryImage
        {
            get { return _geometryImage; }
            set { _geometryImage = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// 名称，拼接几何形体类型字样、单位、视图类型
        /// </summary>
        public string NewExtensionFullName
        {
            get { return _newExtensionFullName; }
            set { _newExtensionFullName = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A none row becomes a combine entry with IsNoneItem set and no family data.
        /// </summary>
        public bool NoneListItem
        {
            get { return _noneListItem; }
            set
            {
                _noneListItem = value;
            }
        }

        public int SortIndexList
        {
            get { return _sortIndexList; }
            set
            {
                _sortIndexList = value;
            }
        }

        public bool InitialSymbolGeometry
        {
            get { return _initialSymbolGeometry; }
            set
            {
                _initialSymbolGeometry = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the two setters raise their
        /// own names without passing them.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
