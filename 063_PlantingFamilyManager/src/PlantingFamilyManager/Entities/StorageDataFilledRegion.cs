/*
 * Plain data holder for filled-region display settings: a colour string, whether a center mark is
 * shown, its type string, its plan size as a double and whether it is filled. The fields start as
 * null, false or 0, and no setter checks its value.
 */
namespace PlantingFamilyManager.Entities
{
    public class StorageDataFilledRegion
    {
        private string _color;
        private bool _showCenterMark;
        private string _centerMarkStringType;
        private double _centerSizeInPlanDouble;
        private bool _isFilledCenterMark;

        public StorageDataFilledRegion() { }

        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool ShowCenterMark
        {
            get { return _showCenterMark; }
            set { _showCenterMark = value; }
        }

        /// <summary>
        /// Exposed as CenterMarkType, although the backing field is named _centerMarkStringType.
        /// </summary>
        public string CenterMarkType
        {
            get { return _centerMarkStringType; }
            set { _centerMarkStringType = value; }
        }

        public double CenterSizeInPlanDouble
        {
            get { return _centerSizeInPlanDouble; }
            set
            {
                _centerSizeInPlanDouble = value;
            }
        }

        public bool IsFilledCenterMark
        {
            get { return _isFilledCenterMark; }
            set { _isFilledCenterMark = value; }
        }
    }
}
