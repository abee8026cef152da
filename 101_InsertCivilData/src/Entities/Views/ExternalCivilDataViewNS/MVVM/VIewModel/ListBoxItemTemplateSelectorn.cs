/*
 * Chooses the list box item template by runtime type: LinkFile items get the "LinkFile" resource
 * and LinkElement items get the "LinkElement" resource. Any other item, or a null item, gets null,
 * so WPF falls back to its default presentation.
 */
using System.Windows;
using System.Windows.Controls;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

public class ListBoxItemTemplateSelectorn: DataTemplateSelector
{
    public ListBoxItemTemplateSelectorn()
    {
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      FrameworkElement element = container as FrameworkElement;
      ViewItem viewItem = item as ViewItem;
      if (viewItem == null)
        return null;
      if (viewItem is LinkFile)
        return element.FindResource((object) "LinkFile") as DataTemplate;
      return viewItem is LinkElement ? element.FindResource((object) "LinkElement") as DataTemplate : null;
    }
}
