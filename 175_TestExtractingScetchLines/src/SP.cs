/*
 * Registers three dynamic model updaters at application startup and attaches one trigger to each.
 * The section updater fires on any change or addition to view sections carrying the view storage
 * schema. Both topo updaters watch topography surfaces and toposolids carrying the topo storage
 * schema: one for changes and additions, the other for deletions. App calls this once from
 * `OnStartup` and unregisters all three by id at shutdown.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Updaters;

namespace TestExtractingScetchLines {
  public class SP {
    public static void SurfaceProfileStartUp(UIControlledApplication uiContrApp) {
      var sectionUpdater = new SectionUpdater(uiContrApp);
      // The `true` argument marks the updater as optional, so documents it touched can still be
      // opened when this add-in is not loaded.
      Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(sectionUpdater, true);
      var secFilter = new Autodesk.Revit.DB.LogicalAndFilter(
        new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.ViewSection)),
        new ExtensibleStorageFilter(new Guid(Data.ViewStorageGuid)));
      Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(
        sectionUpdater.GetUpdaterId(),
        secFilter,
        Autodesk.Revit.DB.ChangeType.ConcatenateChangeTypes(
          Autodesk.Revit.DB.Element.GetChangeTypeAny(),
          Autodesk.Revit.DB.Element.GetChangeTypeElementAddition()));

      // This one filter feeds both topo updaters, so they watch the same elements and differ only
      // in the change type that triggers them.
      var TopoBaseFilter = new Autodesk.Revit.DB.LogicalAndFilter(
                    new Autodesk.Revit.DB.ElementMulticlassFilter(
                      new List<Type> {
                        typeof(TopographySurface),
                        typeof(Autodesk.Revit.DB.Toposolid)
                      }),
                    new ExtensibleStorageFilter(new Guid(Data.TopoStorageGuid)));

      var TopoChngUpdater = new TopoChangeUpdater(uiContrApp);
      Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(TopoChngUpdater, true);
      Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(
        TopoChngUpdater.GetUpdaterId(),
        TopoBaseFilter,
        Autodesk.Revit.DB.ChangeType.ConcatenateChangeTypes(
          Autodesk.Revit.DB.Element.GetChangeTypeAny(),
          Autodesk.Revit.DB.Element.GetChangeTypeElementAddition()));

      var TopoDelUpdater = new TopoDeleteUpdater(uiContrApp);
      Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(TopoDelUpdater, true);
      // Only deletions trigger this updater; changes and additions of the same elements go to
      // `TopoChngUpdater`.
      Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(
        TopoDelUpdater.GetUpdaterId(),
        TopoBaseFilter,
        Autodesk.Revit.DB.Element.GetChangeTypeElementDeletion());
    }
  }
}
