/*
 * Partial settings class holding three read-only alignment options and a settable progress-bar
 * title.
 */
namespace UltimateTopographyEditTool.StaticClasses.PublicAlignerNS
{
    public partial class AlignSettings
    {
        private readonly double _offset;
        private readonly bool _addHeightOffset;
        private readonly bool _resetShape;
        private string _progressBarTitle;

        public double Offset => _offset;
        public bool AddHeightOffset => _addHeightOffset;
        public bool ResetShape => _resetShape;
        /// <summary>
        /// The only member that can change after construction.
        /// </summary>
        public string ProgressBarTitle { get => _progressBarTitle; set => _progressBarTitle = value; }
        /// <summary>
        /// Passes 0, false and false to the three-argument constructor; each call returns a new
        /// instance.
        /// </summary>
        public static AlignSettings GetDefault()
        {
            return new AlignSettings(0, false, false);
        }
    }
}
