using Autodesk.Revit.DB;
using Autodesk.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Versioning;

/// <summary>
/// Holds the open model, its UI wrappers and the watched ribbon tab as shared static state;
/// SetDocument must run before any member reads them.
/// </summary>
internal static class RevitContext2
{
    /// <summary>
    /// активный документ
    /// </summary>
    public static Document ActiveDocument;

    /// <summary>
    /// интерфейс документа
    /// </summary>
    public static Autodesk.Revit.UI.UIDocument ActiveUIDocument;
    /// <summary>
    /// приложение
    /// </summary>
    public static Autodesk.Revit.UI.UIApplication ActiveUIApplication;

    /// <summary>
    /// Вкладка ленты, за изменениями которой следим.
    /// </summary>
    private static RibbonTab ptRibbonTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(tab => tab.Id == "Modify_Alignment_Tab");

    /// <summary>
    /// ФЛАГ: подписка на изменения вкладки включена
    /// </summary>
    public static bool IsSubscribed = false;

    /// <summary>
    /// Stored by reference, so later changes the caller makes to the passed list show here too.
    /// </summary>
    private static List<ElementId> pendingElements = new List<ElementId>();
    public static void SetPendingElements(List<ElementId> elementIds)
    {
        pendingElements = elementIds;
    }

    /// <summary>
    /// Определение активного документа.
    /// </summary>
    /// <param name="doc">активный документ.</param>
    public static void SetDocument(Document doc)
    {
        ActiveDocument = doc;
        ActiveUIDocument = new Autodesk.Revit.UI.UIDocument(ActiveDocument);
        ActiveUIApplication = ActiveUIDocument.Application;
        // The static initializer may run before the tab exists on the ribbon, leaving the field
        // null, so the lookup is retried on each document change.
        if (ptRibbonTab == null)
        {
            ptRibbonTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == "Modify_Alignment_Tab");
        }
    }
    /// <summary>
    /// Подписка на изменения вкладки.
    /// </summary>
    public static void SubscribeTabChanges()
    {
        // Looks the tab up again if it was not found earlier, as UnsubscribeTabChanges does;
        // each call adds one more handler.
        if (ptRibbonTab == null)
        {
            ptRibbonTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == "Modify_Alignment_Tab");
        }
        ptRibbonTab.PropertyChanged += OnTabPropertyChanged;
        IsSubscribed = true;
    }
    public static void UnsubscribeTabChanges()
    {
        if (ptRibbonTab == null)
        {
            ptRibbonTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == "Modify_Alignment_Tab");
        }
        ptRibbonTab.PropertyChanged -= OnTabPropertyChanged;
        IsSubscribed = false;
    }
    /// <summary>
    /// Обработка изменения свойств вкладки.
    /// </summary>
    /// <param name="sender">.</param>
    /// <param name="e">.</param>
    public static void OnTabPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Handlers still attached after the flag is cleared return at once.
        if (!IsSubscribed)
        {
            return;
        }
    }
}
