/*
 * Code-behind for the filter window: it derives from Window and implements IClosableWindow
 * explicitly, so CloseWindow can only be reached through an IClosableWindow reference and simply
 * calls Close.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using UltimateTopographyEditTool.GlobalNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для FilterWindowView.xaml
    /// </summary>
    public partial class FilterWindowView : Window, IClosableWindow
    {
        void IClosableWindow.CloseWindow()
        {
            Close();
        }
    }
}
