/*
 * Keeps one static reference to the ExternalCivilDataViewModel given to Init, and lets other code
 * read and edit its ListBoxItems and save state into the Revit document.
 * ResetStorageAndItemsInListBox first saves every LinkFile not marked Deleted through
 * ILinkFileManager. It then removes the deleted LinkFiles and their child LinkElements from the
 * list box. Init must run before the list is used. With no view model set, GetListBoxItems returns
 * an empty list, and the display-style, remove and add methods return without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.IoC;
using InsertCivilData.Entities.LinkFileManagerNS;

#pragma warning disable CS8602, CS8625

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

internal static class ViewModelManager
  {
    private static ExternalCivilDataViewModel _viewModel;

    internal static void Init(ExternalCivilDataViewModel viewModel)
    {
      _viewModel = viewModel;
    }

    public static IList<ViewItem> GetListBoxItems()
    {
      // Returns a new list rather than the live collection, so callers such as the removal loop
      // below can change ListBoxItems while they enumerate this snapshot.
      return (IList<ViewItem>)_viewModel?.ListBoxItems.ToList() ?? new List<ViewItem>();
    }

    public static void ResetStorageAndItemsInListBox(Document document)
    {
      SetNotDeletedItemsToStarage(document);
      DeleteRemovedItemsFromTheListBox();
    }

    private static void DeleteRemovedItemsFromTheListBox()
    {
      // Picks the LinkFile items whose Status is Deleted.
      List<LinkFile> list1 = Enumerable.ToList<LinkFile>(Enumerable.Where<LinkFile>(Enumerable.Cast<LinkFile>(Enumerable.Where<ViewItem>((IEnumerable<ViewItem>) ViewModelManager.GetListBoxItems(), (Func<ViewItem, bool>) (x => x is LinkFile))), (Func<LinkFile, bool>) (x => x.Status.Equals((object) Status.Deleted))));
      // Gathers the child LinkElements of those deleted files, because each child sits in the list
      // box as its own row.
      List<ViewItem> list2 = Enumerable.ToList<ViewItem>(Enumerable.Cast<ViewItem>(Enumerable.SelectMany<LinkFile, LinkElement>((IEnumerable<LinkFile>) list1, (Func<LinkFile, IEnumerable<LinkElement>>) (s => s.LinkElements))));
      List<ViewItem> list3 = Enumerable.ToList<ViewItem>(Enumerable.Cast<ViewItem>((IEnumerable<LinkFile>) list1));
      // Children come before their parent file in the sequence. The Contains check skips any item
      // that is already gone from the list.
      foreach (ViewItem viewItem in Enumerable.Concat<ViewItem>((IEnumerable<ViewItem>) list2, (IEnumerable<ViewItem>) list3))
      {
        if (ViewModelManager._viewModel.ListBoxItems.Contains(viewItem))
          ViewModelManager._viewModel.ListBoxItems.Remove(viewItem);
      }
    }

    private static void SetNotDeletedItemsToStarage(Document document)
    {
      // Keeps the items flagged as link files, drops nulls and drops anything marked Deleted. The
      // result becomes the full set that ResetLinkFiles stores for the document.
      List<LinkFile> list = Enumerable.ToList<LinkFile>(Enumerable.Where<LinkFile>(Enumerable.Where<LinkFile>(Enumerable.Cast<LinkFile>(Enumerable.Where<ViewItem>((IEnumerable<ViewItem>) ViewModelManager.GetListBoxItems(), (Func<ViewItem, bool>) (x => x.IsLinkFileItem))), (Func<LinkFile, bool>) (x => x != null)), (Func<LinkFile, bool>) (x => !x.Status.Equals((object) Status.Deleted))));
      IoCContainer.ResolveMain<ILinkFileManager>().ResetLinkFiles(document, (IReadOnlyCollection<LinkFile>) list);
    }

    public static void ResetDisplayStyleInStorage(Document doc)
    {
      if (ViewModelManager._viewModel == null)
        return;
      // This is null when no display style is selected, and then storage is left unchanged.
      DisplayStyle? displayStyle = ViewModelManager._viewModel.SelectedDisplayStyleItem?.DisplayStyle;
      if (!displayStyle.HasValue)
        return;
      IInitialSettingsStorage settingsStorage = IoCContainer.ResolveMain<IInitialSettingsStorage>();
      // Reads the stored settings, changes only DisplayStyle and writes them back, so the other
      // stored settings keep their values.
      var initialSettings = settingsStorage.Get(doc);
      initialSettings.DisplayStyle = displayStyle.Value;
      settingsStorage.Set(doc, initialSettings);
    }

    public static void RemoveItemsFromBox(IList<LinkElement> currentLinkElements)
    {
      foreach (LinkElement currentLinkElement in (IEnumerable<LinkElement>) currentLinkElements)
        ViewModelManager._viewModel?.ListBoxItems?.Remove((ViewItem) currentLinkElement);
    }

    public static void AddItemsFromExistingLinkFile(LinkFile linkFile)
    {
      if (ViewModelManager._viewModel == null || !ViewModelManager._viewModel.ListBoxItems.Contains((ViewItem) linkFile))
        return;
      // Inserts the file's elements directly below the file row, in their own order. For example,
      // a file at index 2 with three elements puts them at 3, 4 and 5. A file that is not in the
      // list adds nothing.
      int position = ViewModelManager._viewModel.ListBoxItems.IndexOf((ViewItem) linkFile);
      for (int index = 0; index < linkFile.LinkElements.Count; ++index)
      {
        LinkElement linkElement = linkFile.LinkElements[index];
        ViewModelManager._viewModel.ListBoxItems.Insert(position + 1 + index, (ViewItem) linkElement);
      }
    }
  }
