/*
 * Modal window for a family graphic selector: ShowDialog makes the given view model the
 * DataContext and blocks until the window closes. When the window closes, the view model's family
 * document is closed without saving.
 */
using System;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;


namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;

/// <summary>
/// Interaction logic for FamilyGraphicSelector.xaml
/// </summary>
public partial class FamilyGraphicSelector
{
    /// <summary>
    /// Null until ShowDialog runs; the close and cancel handlers dereference it.
    /// </summary>
    private FamilyGraphicSelectorViewModel _familyGraphicSelectorViewModel = null;

    public FamilyGraphicSelector()
    {
        InitializeComponent();

        string? assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

        this.Icon = MultiLan.ResourceConfigurator.Icon;
    }


    public void ShowDialog(FamilyGraphicSelectorViewModel familyGraphicSelectorViewModel)
    {
        _familyGraphicSelectorViewModel = familyGraphicSelectorViewModel;
        DataContext = _familyGraphicSelectorViewModel;
        base.ShowDialog();
    }

    /// <summary>
    /// Closing passes false, so the family document is discarded without saving; any exception from
    /// the close is caught and ignored, so closing the window goes on.
    /// </summary>
    private void This_closed(object sender, EventArgs e)
    {
        try
        {
            _familyGraphicSelectorViewModel.FamilyDocument.Close(false);
        }
        catch (Exception)
        {
        }
    }

    private void CancelWindow_OnClick(object sender, RoutedEventArgs e)
    {
        _familyGraphicSelectorViewModel.IsSucceed = true;
        this.Close();
    }
}
