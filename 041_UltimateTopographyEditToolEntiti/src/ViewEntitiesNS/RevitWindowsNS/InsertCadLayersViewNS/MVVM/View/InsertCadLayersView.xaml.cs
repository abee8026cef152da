/*
 * Code-behind for the layer dialog. It sets the window icon from the resolved multi-language
 * manager before the XAML content is built. It exposes Close through ICloseable so a view model
 * can close the window without holding a reference to it.
 */
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.View
{
    public partial class InsertCadLayersView : ICloseable
    {
        public InsertCadLayersView()
        {
            Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
            InitializeComponent();
        }

        void ICloseable.Close()
        {
            this.Close();
        }
    }
}
