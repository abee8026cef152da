/*
 * Lets the user edit scatter areas. The controller builds an EditAreaModePanel bound to a new
 * EditAreaViewModel, and ElementSelectionFilter limits which picked elements count. The
 * constructor also writes the document into static fields and the static RefreshAction, so the
 * last controller created owns them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM.UserControls.Panels.EditAreaMode;
using System;
using System.Collections.Generic;

sealed partial class EditAreaController : AreaEditorBase
{
    private readonly Document _document;
    private static Document _doc;
    private static UIDocument _uiDoc;

    private ProfileSettingsViewModel _settings;
    private EditAreaModePanel _editAreaModePanel;
    private EditAreaViewModel _editAreaModeVM;

    public static Action RefreshAction;

    public EditAreaController(
        Document document, ProfileSettingsViewModel settings)
    {
        _document = document;
        // Shared by every instance, so a second controller replaces this document and the
        // UIDocument made from it.
        _doc = document;
        _uiDoc = new UIDocument(document);
        _settings = settings;
        // Static hook that calls UpdateExport on this instance.
        RefreshAction = UpdateExport;
        _editAreaModePanel = new EditAreaModePanel();
        _editAreaModeVM = new EditAreaViewModel(_document,settings);
        _editAreaModePanel.DataContext = _editAreaModeVM;
    }

    private static List<Element> _elements = new List<Element>();
}

sealed class ElementSelectionFilter : ISelectionFilter
{
    public ElementFilter StorageFilter;

    public ElementSelectionFilter()
    {
        StorageFilter = new ExtensibleStorageFilter(new Guid(ProjectGuid.AdvancedScatterStorageGuid_2024));
    }
    
    public bool AllowElement(Element elem)
    {
        // Assemblies and groups pass only when they hold extensible storage under the scatter
        // storage GUID. Family instances are judged by their symbol, and any other element is
        // rejected.
        if (elem is AssemblyInstance || elem is Group)
        {
            return StorageFilter?.PassesFilter(elem) == true;
        }
        else if (elem is FamilyInstance instance) 
            return Data.IsElementProperForScatter(instance.Symbol);

        return false;
    }

    public bool AllowReference(Reference refer, XYZ point)
    {
        // References such as picked faces or points are never filtered.
        return true;
    }
}
