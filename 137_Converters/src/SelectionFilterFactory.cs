/*
 * Supplies the Revit filters for picking and collecting contour sources. Picking gets an
 * ElementSelectionFilter built from the document and this factory. The multiclass filter always
 * covers TopographySurface and RevitLinkInstance, and adds Toposolid when the settings enable it.
 * The extensible storage filter uses the schema Guid that was copied at construction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;

internal sealed class SelectionFilterFactory : SelectionFilterSource
{
  private readonly ToposolidSettings _settingsWrapper;
  private readonly Guid _guid;


  public SelectionFilterFactory(SchemaRegistry referenceHandler, ToposolidSettings settingsWrapper)
  {
    // The Guid is copied once here, and every extensible storage filter created later uses this
    // value.
    _guid = referenceHandler.Guid;
    _settingsWrapper = settingsWrapper;
  }

  public ISelectionFilter CreateSelectionFilter(Document document, bool areCurves)
  {
    return new ElementSelectionFilter(document, this);
  }

  public ElementFilter CreateMulticlassFilter()
  {
    return new ElementMulticlassFilter(GetClassList());
  }

  private IList<Type> GetClassList()
  {
    var elementClasses = new List<Type>
    {
      typeof(TopographySurface), typeof(RevitLinkInstance)
    };

    // When toposolid handling is off, the list stays at two classes; when it is on, Toposolid is
    // added as the third.
    var shouldEvalToposolid = _settingsWrapper.ShouldActivateToposolid();
    if (!shouldEvalToposolid)
    {
      return elementClasses;
    }

    var toposolidClass = GetToposolidClass();
    elementClasses.Add(toposolidClass);
    return elementClasses;
  }

  private Type GetToposolidClass()
  {
    var type = typeof(Toposolid);
    return type;
  }

  public ElementFilter CreateTopographyFilter()
  {
    return new ElementClassFilter(typeof(TopographySurface));
  }


  public ElementFilter CreateExtensibleStorageFilter()
  {
    // Matches elements that carry extensible storage for the schema with this Guid.
    return new ExtensibleStorageFilter(_guid);
  }
}
