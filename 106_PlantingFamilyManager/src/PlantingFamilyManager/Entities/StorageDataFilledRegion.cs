/*
 * Plain holder for how a filled region is drawn: a colour kept as text, and whether a centre mark
 * is shown, along with its type name, plan size and whether it is filled.
 */
namespace PlantingFamilyManager.Entities
{
    public class StorageDataFilledRegion
    {
        private string _color = null;
        private bool _showCenterMark = false;
        private string _centerMarkType = null;
        /// <summary>
        /// Starts at 0 until set, while the string fields start as null and the flags as false.
        /// </summary>
        private double _centerSizeInPlanDouble;
        private bool _isFilledCenterMark = false;
        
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

        public string CenterMarkType
        {
            get { return _centerMarkType; }
            set { _centerMarkType = value; }
        }

        public double CenterSizeInPlanDouble
        {
            get { return _centerSizeInPlanDouble; }
            set { _centerSizeInPlanDouble = value; }
        }
        
        public bool IsFilledCenterMark
        {
            get { return _isFilledCenterMark; }
            set { _isFilledCenterMark = value; }
        }
    }
}
