using System.Windows.Controls;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.IoC;

namespace SnapSketchPlan.Common
{
    /// <summary>
    /// The snap tool's panel: the work plane elevation and the base it is shown from (bound to
    /// ElevationViewModel).
    /// </summary>
    internal partial class ElevationPanel : UserControl
    {
        public ElevationPanel()
        {
            InitializeComponent();

            var multiLangManager = IoCContainer.ResolveMain<ILocalizationService>();
            WorkplaneElevationLabel.Text = multiLangManager.Translate2(MultiLangKey.LbWorkplaneElevation);
            ElevationBaseLabel.Text = multiLangManager.Translate2(MultiLangKey.LbElevationBase);
        }
    }
}
