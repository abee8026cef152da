/*
 * Holds one planting geometry entry for the list: its names, template and environment family
 * paths, a fallback image file, its geometry objects, material parameters, cached previews and
 * handled styles. The constructor gives it a fresh guid and empty collections, so none of them is
 * null until replaced. EnvFamilyGeometriesForCombine reads Name, Path, EnvironmentGeometryPath and
 * IsDefaultGeometry when this entry becomes a piece to combine.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Entities.EnvParameters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Documents;


namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvPlantingGeometry : EnvViewGeometryEntity, INotifyPropertyChanged
    {
        public EnvPlantingGeometry()
        {
            // The base constructor has already assigned a guid; this replaces it with another new
            // one, so each entry still gets its own id.
            PlantingGeometryGuid  = Guid.NewGuid();
            _familyMaterialParameters = new EnvFamilyAssociatedMaterialParameterCollection();
            _geometries = new List<EnvGeometryObject>();
            // Previews are cached per geometry, keyed by family, view type, family type and detail
            // level.
            _cachedPreviewCollection = new EnvCachedPreviewCollection();
            _handledStyles = new List<(Autodesk.Revit.DB.ElementId, string)>();
        }

        private string _name;

        private string _fullName;

        private string _path=null;

        private string _environmentGeometryPath=null;

        private string _geometryImagePath = null;

        private string _geometryImageName = null;

        private List<EnvGeometryObject> _geometries;

        private EnvFamilyAssociatedMaterialParameterCollection _familyMaterialParameters;

        private EnvCachedPreviewCollection _cachedPreviewCollection;

        /// <summary>
        /// GeometryType starts as an empty string, while the path and image-file fields start null.
        /// </summary>
        private string _geometryType = string.Empty;

        private bool _isDefaultGeometry=false;

        /// <summary>
        /// Each entry pairs a Revit element id with a string. The list starts empty, and nothing in
        /// this class fills it.
        /// </summary>
        private List<(Autodesk.Revit.DB.ElementId, string)> _handledStyles;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 全name
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        /// <summary>
        /// 样板文件路径
        /// </summary>
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// 几何图形
        /// </summary>
        public List<EnvGeometryObject> Geometries
        {
            get { return _geometries; }
            set { _geometries = value; }
        }

        /// <summary>
        /// Replacing this collection drops every cached preview of the geometry.
        /// </summary>
        public EnvCachedPreviewCollection CachedPreviewCollection
        {
            get { return _cachedPreviewCollection; }
            set { _cachedPreviewCollection = value; }
        }

        /// <summary>
        /// 族材质
        /// </summary>
        public EnvFamilyAssociatedMaterialParameterCollection FamilyMaterialParameters
        {
            get { return _familyMaterialParameters; }
            set
            {
                _familyMaterialParameters = value;
            }
        }

        public List<(Autodesk.Revit.DB.ElementId, string)> HandledStyles
        {
            get { return _handledStyles; }
            set
            {
                _handledStyles = value;
            }
        }

        /// <summary>
        /// 环境族路径,二维状态为环境族,为文字描述时表示归属的族类型
        /// </summary>
        public string EnvironmentGeometryPath
        {
            // Copied into the FamilyPath of a combine entry, while Path goes to RfaPath.
            get { return _environmentGeometryPath; }
            set { _environmentGeometryPath = value; }
        }

        /// <summary>
        /// 备用配景几何实例形体文件路径
        /// </summary>
        public string GeometryImagePath
        {
            get { return _geometryImagePath; }
            set
            {
                _geometryImagePath = value;
            }
        }

        /// <summary>
        /// 备用配景几何实例形体文件名
        /// </summary>
        public string GeometryImageName
        {
            get { return _geometryImageName; }
            set
            {
                _geometryImageName = value;
            }
        }

        public string GeometryType
        {
            get { return _geometryType; }
            set { _geometryType = value; }
        }

        /// <summary>
        /// When true, UpdateOrCreateFamilyGeometry never merges this geometry's pieces, so each
        /// call for it adds a new combine entry.
        /// </summary>
        public bool IsDefaultGeometry
        {
            get { return _isDefaultGeometry; }
            set
            {
                _isDefaultGeometry = value;
            }
        }


    }
}
