/*
 * Holds the point cloud analysis settings as bindable properties, each backed by a private field
 * whose setter raises PropertyChanged. The constructor seeds every default through these setters,
 * so each default also raises a notification. The name sent with each notification comes from
 * ResourceStrings.ok rather than from CallerMemberName. A binding therefore refreshes only if that
 * string equals the bound property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace PointCloudAnalyzer.UI
{
    public class SettingsDataContext : INotifyPropertyChanged
    {
        #region data
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name only when no argument is given; every setter
        /// here passes a name explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        /// <summary>
        /// Defaults are assigned through the properties rather than the fields, so each assignment
        /// fires PropertyChanged as well.
        /// </summary>
        public SettingsDataContext()
        {
            NumberOfPartsBox = 4;

            // The minimum and maximum points per section are set independently. Nothing here
            // checks that the minimum stays below the maximum or that either is positive.
            MinNumberOfPointsInSection = 8_000;
            MaxNumberOfPointsInSection = 800_000;

            IntervalBetweenPoints = 3;
            // This is a double in feet, per the property's summary, while IntervalBetweenPoints is
            // an int.
            MaxIntervalBetweenPoints = 3.28084;

            UseRTree = false;
            MinimumNumberOfNeighboringPoints = 10;
            PointSearchRadius = 1.0;

            ShowSections = false;
            DrawSectionPoints = true;
            IsSelectionRegion = false;
            SuperNature = true;
        }

        /// <summary>
        /// The zero initialisers on the fields are overwritten by the constructor, so a new
        /// instance never exposes them.
        /// </summary>
        private int _numberOfPartsBox = 0;
        public int NumberOfPartsBox
        {
            get { return _numberOfPartsBox; }
            // Setters raise the event even when the value is unchanged, so every assignment makes
            // bound controls re-read.
            set { _numberOfPartsBox = value; OnPropertyChanged(ResourceStrings.ok(1498860759)); }
        }

        private int _minNumberOfPointsInSection = 0;
        public int MinNumberOfPointsInSection
        {
            get { return _minNumberOfPointsInSection; }
            set { _minNumberOfPointsInSection = value; OnPropertyChanged(ResourceStrings.ok(1498860590)); }
        }

        private int _maxNumberOfPointsInSection = 0;
        public int MaxNumberOfPointsInSection
        {
            get { return _maxNumberOfPointsInSection; }
            set { _maxNumberOfPointsInSection = value; OnPropertyChanged(ResourceStrings.ok(1498860559)); }
        }

        private int _intervalBetweenPoints = 0;
        public int IntervalBetweenPoints
        {
            get { return _intervalBetweenPoints; }
            set { _intervalBetweenPoints = value; OnPropertyChanged(ResourceStrings.ok(1498860656)); }
        }

        private double _maxIntervalBetweenPoints = 0;
        /// <summary>
        /// 单位：英尺
        /// </summary>
        public double MaxIntervalBetweenPoints
        {
            get { return _maxIntervalBetweenPoints; }
            set { _maxIntervalBetweenPoints = value; OnPropertyChanged(ResourceStrings.ok(1498860620)); }
        }

        private bool _useRTree = false;
        public bool UseRTree
        {
            get { return _useRTree; }
            // Like every setter here, this stores the value without range checks. Validating any
            // setting must happen where it is read.
            set { _useRTree = value; OnPropertyChanged(ResourceStrings.ok(1498858411)); }
        }

        private int _minimumNumberOfNeighboringPoints = 0;
        public int MinimumNumberOfNeighboringPoints
        {
            get { return _minimumNumberOfNeighboringPoints; }
            set { _minimumNumberOfNeighboringPoints = value; OnPropertyChanged(ResourceStrings.ok(1498858426)); }
        }

        private double _pointSearchRadius = 0;
        public double PointSearchRadius
        {
            get { return _pointSearchRadius; }
            set { _pointSearchRadius = value; OnPropertyChanged(ResourceStrings.ok(1498858465)); }
        }

        private bool _superNature = false;
        public bool SuperNature
        {
            get { return _superNature; }
            set { _superNature = value; OnPropertyChanged(ResourceStrings.ok(1498858489)); }
        }

        private bool _showSections = false;
        public bool ShowSections
        {
            get { return _showSections; }
            set { _showSections = value; OnPropertyChanged(ResourceStrings.ok(1498858443)); }
        }

        private bool _drawSectionPoints = false;
        public bool DrawSectionPoints
        {
            get { return _drawSectionPoints; }
            set { _drawSectionPoints = value; OnPropertyChanged(ResourceStrings.ok(1498858462)); }
        }

        private bool _isSelectionRegion = false;
        public bool IsSelectionRegion
        {
            get { return _isSelectionRegion; }
            set { _isSelectionRegion = value; OnPropertyChanged(ResourceStrings.ok(1498858294)); }
        }
    }
}
