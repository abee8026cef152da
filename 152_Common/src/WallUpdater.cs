/*
 * Registers a dynamic updater for walls that carry a given extensible storage schema, with a
 * change type of any change and the WALL_BASE_OFFSET parameter. On each call it snapshots every
 * modified wall's tracked parameters, named properties, location curve and level. It compares that
 * snapshot with the earliest stored snapshot that ld accepts and shows a dialog when the
 * comparison reports differences. The updater starts listening in the constructor, and Enable,
 * Disable and Reset forward to the same ParameterUpdater.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class WallUpdater
{
	private ParameterUpdater updater;

	private readonly System.Guid wallSchemaGuid = new System.Guid(Strings.ki(1198407519));

	private readonly System.Guid updaterGuid = new System.Guid(Strings.ki(1198403714));

	public WallUpdater(Autodesk.Revit.UI.UIControlledApplication application)
	{
		System.Guid schemaGuid = wallSchemaGuid;
		System.Collections.Generic.List<Autodesk.Revit.DB.ElementFilter> list = new System.Collections.Generic.List<Autodesk.Revit.DB.ElementFilter>();
		// Both filters must pass: the element carries the schema and is a Wall.
		list.Add(new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(schemaGuid));
		list.Add(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Wall)));
		Autodesk.Revit.DB.LogicalAndFilter elementFilter = new Autodesk.Revit.DB.LogicalAndFilter(list);
		System.Collections.Generic.List<Autodesk.Revit.DB.BuiltInParameter> list2 = new System.Collections.Generic.List<Autodesk.Revit.DB.BuiltInParameter> { Autodesk.Revit.DB.BuiltInParameter.WALL_BASE_OFFSET };
		// OnDocumentChanged is the callback, and the tracked parameter list holds only
		// WALL_BASE_OFFSET.
		updater = new ParameterUpdater(application, Autodesk.Revit.DB.ChangePriority.Views, Strings.ki(1198403829), updaterGuid, new DelegateUpdater.UpdaterAction(OnDocumentChanged), elementFilter, Autodesk.Revit.DB.Element.GetChangeTypeAny(), list2, null);
		updater.StartListening();
	}

	public void Enable()
	{
		updater.StartListening();
	}

	public void Disable()
	{
		updater.StopListening();
	}

	public void Reset()
	{
		updater.Shutdown();
	}

	public void OnDocumentChanged(Autodesk.Revit.DB.UpdaterData data)
	{
		Autodesk.Revit.DB.Document document = data.GetDocument();
		// Changes in family documents are ignored.
		if (document.IsFamilyDocument)
		{
			return;
		}
		// Modified ids are resolved to elements, and anything that is not a Wall is dropped.
		System.Collections.Generic.List<Autodesk.Revit.DB.Wall> list = (from x in data.GetModifiedElementIds()
			select document.GetElement(x) into x
			where x is Autodesk.Revit.DB.Wall
			select x).OfType<Autodesk.Revit.DB.Wall>().ToList();
		if (!CollectionChecks.rg(list))
		{
			return;
		}
		foreach (Autodesk.Revit.DB.Wall item in list)
		{
			LevelParameterExport.ElementExportInfo snapshot = new LevelParameterExport.ElementExportInfo(item);
			if (updater.ParameterIds != null && CollectionChecks.rg(updater.ParameterIds))
			{
				foreach (Autodesk.Revit.DB.BuiltInParameter item2 in updater.ParameterIds)
				{
					// A failure to read a parameter is swallowed on its own, so one bad parameter
					// does not stop the snapshot.
					try
					{
						Autodesk.Revit.DB.Parameter parameter = item.get_Parameter(item2);
						if (!(parameter == null))
						{
							snapshot.ParameterValues.Add(new LevelParameterExport.ParameterValueInfo(parameter, item2));
						}
					}
					catch
					{
					}
				}
			}
			if (updater.ParameterNames != null && CollectionChecks.rg(updater.ParameterNames))
			{
				foreach (string item3 in updater.ParameterNames)
				{
					// Blank names are skipped; values come from GetPropertyValue, and failures are
					// ignored.
					if (!string.IsNullOrWhiteSpace(item3))
					{
						try
						{
							object value = updater.GetPropertyValue(item, item3);
							snapshot.Properties.Add(item3, value);
						}
						catch
						{
						}
					}
				}
			}
			// A copy of the location curve and the level id are stored under fixed keys.
			Autodesk.Revit.DB.Curve value2 = (item.Location as Autodesk.Revit.DB.LocationCurve).Curve.Clone();
			snapshot.Properties.Add(Strings.ki(1198407549), value2);
			snapshot.Properties.Add(Strings.ki(1198407497), item.LevelId);
			// FirstOrDefault returns the earliest-added matching snapshot, or null when none
			// matches.
			LevelParameterExport.ElementExportInfo previous = updater.ObservedItems.Where((LevelParameterExport.ElementExportInfo x) => x.ld(snapshot)).FirstOrDefault();
			// Values of type double? are left out of the comparison.
			Dictionary<string, object> dictionary = new ObjectDiffer
			{
				IgnoredTypes = new System.Collections.Generic.List<System.Type> { typeof(double?) }
			}.CompareObjects(previous, snapshot);
			// The dialog appears only when at least one entry is non-null and no entry is null.
			if (dictionary.Any((System.Collections.Generic.KeyValuePair<string, object> x) => x.Value != null) && !dictionary.Any((System.Collections.Generic.KeyValuePair<string, object> x) => x.Value == null))
			{
				Autodesk.Revit.UI.TaskDialog.Show(Strings.ki(1198403798), Strings.ki(1198403620));
			}
			// Every snapshot is appended, including ones that matched, so ObservedItems grows with
			// each change.
			updater.ObservedItems.Add(snapshot);
		}
	}
}
