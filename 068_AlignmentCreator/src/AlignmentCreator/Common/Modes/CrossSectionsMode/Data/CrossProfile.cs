/*
 * Mutable formation settings of one cross section: width, slope, profile loop, family symbol id,
 * profile type, transition flag and align-to-edge settings. A new instance has width 1, slope 0,
 * the default-profile flag set, the cross slope type and no transition shape, with a null loop and
 * a null symbol id.
 */
using AlignmentCreator.Common.Data.Enums;
using Autodesk.Revit.DB;
using ObservableCollection = System.Collections.ObjectModel;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data
{
    /// <summary>
    /// Contains formation data.
    /// </summary>
    public class CrossProfile
    {
        private double width = 1;
        private double slope = 0;
        private bool isDefaultProfile = true;
        private CurveLoop profileLoop;
        private ElementId symbolId;
        private ProfileType profileType = ProfileType.CrossSlope;
        private bool maintainTransitionShape = false;

        /// <summary>
        /// Starts as an empty settings object, so a new profile never reports null settings.
        /// </summary>
        AlignToEdgeSettings alignToEdgeSettings = new AlignToEdgeSettings();

        public CrossProfile()
        {
        }

        public CurveLoop ProfileLoop
        {
            get { return profileLoop; }
            set { profileLoop = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Slope
        {
            get { return slope; }
            set { slope = value; }
        }

        public bool IsDefaultProfile
        {
            get { return isDefaultProfile; }
            set { isDefaultProfile = value; }
        }

        public ElementId SymbolId
        {
            get { return symbolId; }
            set { symbolId = value; }
        }

        public ProfileType ProfileType
        {
            get { return profileType; }
            set { profileType = value; }
        }

        public bool MaintainTransitionShape
        {
            get { return maintainTransitionShape; }
            set { maintainTransitionShape = value; }
        }

        private AlignToEdgeSettings GetAlignToEdgeSettings()
        {
            return alignToEdgeSettings;
        }

        private void SetAlignToEdgeSettings(AlignToEdgeSettings settings)
        {
            alignToEdgeSettings = settings;
        }

        public AlignToEdgeSettings AlignToEdgeSettings
        {
            // When the field is null the getter returns a fresh empty settings object without
            // storing it, so changes made through that object are lost; assign settings through
            // the setter to keep them.
            get { return GetAlignToEdgeSettings() ?? new AlignToEdgeSettings(); }
            // Null is accepted and stored here, and the getter then substitutes empty settings.
            set { SetAlignToEdgeSettings(value); }
        }
    }
}
