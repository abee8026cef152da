/*
 * Describes one center-mark choice: a name plus flags for filled drawing and for the dot, box,
 * crossed and plus shapes. EnvFilledRegionCustom keeps the selected mark taken from the view
 * model. Only CenterMarkName and IsFilled raise PropertyChanged; the shape flags change without
 * notice.
 */
using PlantingFamilyManager.Entities.EnvFamilyElements;
using System.ComponentModel;
using System.Security.Cryptography;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvCenterMark : INotifyPropertyChanged
    {
        public EnvCenterMark()
        {
            
        }

        private string _centerMarkName;

        /// <summary>
        /// A new mark starts filled, and every shape flag starts false, so it has no shape until a
        /// caller sets one.
        /// </summary>
        private bool _isFilled = true;

        private bool _isDot = false;

        private bool _isBox = false;

        private bool _isCrossed = false;

        private bool _isPlus = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 中心点名称
        /// </summary>
        public string CenterMarkName
        {
            get { return _centerMarkName; }
            set { _centerMarkName = value; OnPropertyChanged("CenterMarkName"); }
        }

        /// <summary>
        /// 是否为实心
        /// </summary>
        public bool IsFilled
        {
            get { return _isFilled; }
            set { _isFilled = value; OnPropertyChanged("IsFilled"); }
        }

        /// <summary>
        /// The four shape flags are independent booleans; nothing here keeps more than one of them
        /// from being true at once.
        /// </summary>
        public bool IsDot
        {
            get { return _isDot; }
            set
            {
                _isDot = value;
            }
        }

        public bool IsBox
        {
            get { return _isBox; }
            set
            {
                _isBox = value;
            }
        }

        public bool IsCrossed
        {
            get { return _isCrossed; }
            set { _isCrossed = value; }
        }

        public bool IsPlus
        {
            get { return _isPlus; }
            set { _isPlus = value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
