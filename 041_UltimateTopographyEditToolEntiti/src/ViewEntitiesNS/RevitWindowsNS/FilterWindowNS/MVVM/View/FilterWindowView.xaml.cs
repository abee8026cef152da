using System.Windows;
using System.Windows.Markup;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View;

/// <summary>
/// Логика взаимодействия для FilterWindowView.xaml
/// </summary>
public partial class FilterWindowView : Window, ICloseable
{
    /// <summary>
    /// Конструктор для FilterWindowView
    /// </summary>
    public FilterWindowView()
    {
        //Присваиваем иконку окну
        Icon = IoC.IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
        //Инициализиурем компоненты
        InitializeComponent();
    }
}
