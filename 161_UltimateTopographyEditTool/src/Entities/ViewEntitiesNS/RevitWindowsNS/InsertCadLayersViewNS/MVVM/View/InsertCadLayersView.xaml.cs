using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.View
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Interaction logic for InsertCadLayersView.xaml
    /// </summary>
    public partial class InsertCadLayersView : ICloseable
    {
        public InsertCadLayersView()
        {
            // The icon is assigned before InitializeComponent, so any Icon set in XAML would
            // override it.
            this.Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
            InitializeComponent();
        }

        /// <summary>
        /// Explicit ICloseable lets a view model close the window without referencing the WPF
        /// Window type.
        /// </summary>
        void ICloseable.Close()
        {
            this.Close();
        }
    }
}
