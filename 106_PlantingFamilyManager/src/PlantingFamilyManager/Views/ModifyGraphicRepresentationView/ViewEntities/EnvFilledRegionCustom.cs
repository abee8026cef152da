/*
 * Bundles the filled-region settings for a plan symbol: fill color, masking, center-mark choice,
 * size and fill, two line styles and a combine entry. EnvFamilyGeometriesForCombineCollection
 * builds it from the view model only when filled regions apply. It raises no change notifications
 * and is a plain data holder.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvFilledRegionCustom
    {
        public EnvFilledRegionCustom()
        {
            
        }

        /// <summary>
        /// 填充颜色,不设置时为null
        /// </summary>
        private Autodesk.Revit.DB.Color _revitColor;

        /// <summary>
        /// 中心点图案尺寸
        /// </summary>
        private double _centerMarkSizeInPlan;

        /// <summary>
        /// 是否遮挡背景
        /// </summary>
        private bool _isMasking;

        /// <summary>
        /// 是否显示中心符号
        /// </summary>
        private bool _showCenterMark;

        /// <summary>
        /// 中心符号是否实心
        /// </summary>
        private bool _centerMarkFilled;

        /// <summary>
        /// Holds the center mark chosen in the view model. It refers to the same EnvCenterMark
        /// object, so later edits to that mark show up here.
        /// </summary>
        private EnvCenterMark _selectedCenterMark;

        /// <summary>
        /// When the combine collection builds this object, this is a fresh default entry: floor
        /// plan, shown at coarse, medium and fine.
        /// </summary>
        private EnvFamilyGeometriesForCombine _forCombineData;

        public Autodesk.Revit.DB.Color RevitColor
        {
            get { return _revitColor; }
            set { _revitColor = value; }
        }

        /// <summary>
        /// Holds the size from the view model as given; no range is checked here.
        /// </summary>
        public double CenterMarkSizeInPlan
        {
            get { return _centerMarkSizeInPlan; }
            set { _centerMarkSizeInPlan = value; }
        }

        public bool IsMasking
        {
            get { return _isMasking; }
            set { _isMasking = value; }
        }

        public bool ShowCenterMark
        {
            get { return _showCenterMark; }
            set { _showCenterMark = value; }
        }

        public bool CenterMarkFilled
        {
            get { return _centerMarkFilled; }
            set { _centerMarkFilled = value; }
        }

        public EnvCenterMark SelectedCenterMark
        {
            get { return _selectedCenterMark; }
            set { _selectedCenterMark = value; }
        }

        public EnvFamilyGeometriesForCombine ForCombineData
        {
            get { return _forCombineData; }
            set { _forCombineData = value; }
        }

        /// <summary>The line style of the region's boundary (unnamed: the template's own).</summary>
        public EnvLineStyle RevitLinestyle { get; set; } = new EnvLineStyle();

        /// <summary>The line style of the center mark's lines (unnamed: the template's own).</summary>
        public EnvLineStyle CenterMarkLinestyle { get; set; } = new EnvLineStyle();
    }
}
