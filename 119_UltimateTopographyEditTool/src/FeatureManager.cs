/*
 * Owns the four topography updaters and their life cycle. Register builds them, registers each
 * one, then switches on those in the Default category and switches off those in the Optional
 * category. Unregister undoes the registration. The two SetEnabled overloads act on the first
 * updater of a given kind, or on every updater in a feature category. The getters find a specific
 * updater by kind and read element ids from it. They fall back to InvalidElementId or an empty
 * list when that updater is missing or has the wrong type.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FeatureManager : IUpdaterRegistrar
{
	private IList<TopographyUpdater> m_Updaters;
	public void Register(UIControlledApplication application)
	{
		// Register has to run before SetEnabled(kind), FindUpdater and the two enable/disable
		// passes, because those read m_Updaters without a null check.
		m_Updaters = CreateUpdaters(application);
		RegisterUpdaters();
	}
	private IList<TopographyUpdater> CreateUpdaters(UIControlledApplication application)
	{
		return new List<TopographyUpdater>
		{
			new ToposolidSketchUpdater(application),
			new ToposolidUpdater(application),
			new IntermediateFloorUpdater(application),
			new ShaftAffectedElementsUpdater(application)
		};
	}
	private void RegisterUpdaters()
	{
		foreach (TopographyUpdater updater in m_Updaters ?? new List<TopographyUpdater>())
		{
			updater.Register();
		}
		// Registration comes before enabling. Updaters in other categories keep whatever state
		// Register left them in.
		EnableDefaultUpdaters();
		DisableOptionalUpdaters();
	}
	public void Unregister()
	{
		foreach (TopographyUpdater updater in m_Updaters ?? new List<TopographyUpdater>())
		{
			updater.Unregister();
		}
	}
	public void SetEnabled(global::Controls.UpdaterKind kind, bool isEnabled)
	{
		// Only the first updater of the given kind is changed. An unknown kind does nothing.
		TopographyUpdater updater = m_Updaters.FirstOrDefault(candidate => candidate.Kind == kind);
		if (updater == null)
			return;
		updater.SetEnabled(isEnabled);
	}
	public void SetEnabled(FeatureType featureType, bool isEnabled)
	{
		// All updaters in the category are changed. If Register has not run, the list is empty and
		// nothing happens.
		List<TopographyUpdater> updaters = m_Updaters?
			.Where(candidate => candidate.GetUpdaterCategory().Equals(featureType))
			.ToList() ?? new List<TopographyUpdater>();
		foreach (TopographyUpdater updater in updaters)
		{
			updater.SetEnabled(isEnabled);
		}
	}
	public ElementId GetIntermediateFloorId()
	{
		TopographyUpdater updater = FindUpdater(global::Controls.UpdaterKind.SketchIntermediateFloorCreationUpdater);
		if (updater == null)
			return ElementId.InvalidElementId;
		// If the found updater is not an IntermediateFloorUpdater, the cast gives null and
		// InvalidElementId is returned.
		return (updater as IntermediateFloorUpdater)?.GetAddedElementId() ?? ElementId.InvalidElementId;
	}
	public IList<ElementId> GetShaftAffectedElementIds()
	{
		// The updater is used only if it implements IElementIdProvider3. Otherwise the caller gets
		// a new empty list.
		IElementIdProvider3 provider = FindUpdater(global::Controls.UpdaterKind.ShaftAffectedElements) as IElementIdProvider3;
		if (provider == null)
			return new List<ElementId>();
		return provider.GetElementIds();
	}
	private TopographyUpdater FindUpdater(global::Controls.UpdaterKind kind)
	{
		return m_Updaters.FirstOrDefault(candidate => candidate.Kind == kind);
	}
	private void EnableDefaultUpdaters()
	{
		foreach (TopographyUpdater updater in m_Updaters)
		{
			if (updater.GetUpdaterCategory().Equals(FeatureType.Default))
				updater.SetEnabled(true);
		}
	}
	private void DisableOptionalUpdaters()
	{
		foreach (TopographyUpdater updater in m_Updaters)
		{
			if (updater.GetUpdaterCategory().Equals(FeatureType.Optional))
				updater.SetEnabled(false);
		}
	}
}
