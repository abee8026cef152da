/*
 * Picks a color key for a selection. The key is Topo unless the host version is 2024 or later and
 * at least one id resolves to a Toposolid. In that case the key comes from the configuration.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorleLin.Common;

internal sealed class TopoModeResolver : ITopoModeResolver
{
	private readonly IConfig config;

	public TopoModeResolver(IConfig configuration)
	{
		config = configuration;
	}

	public a.ColorKey ResolveMode(UIApplication application, IList<ElementId> elementIds)
	{
		if (!this.HasToposolid(application, elementIds))
		{
			return a.ColorKey.Topo;
		}
		return config.__nab5ba7de02d9f1aefbca50de();
	}

	private bool HasToposolid(UIApplication application, IList<ElementId> elementIds)
	{
		if (GetVersion(application) < 2024)
		{
			return false;
		}
		Document document = application.ActiveUIDocument.Document;
		// Ids that resolve to null fail the type test, so only real Toposolids count.
		return (from e in elementIds.Select((ElementId id) => document.GetElement(id))
			where IsToposolid(e)
			select e).Any();
	}

	private bool IsToposolid(Element element)
	{
		return element is Toposolid;
	}

	private int GetVersion(UIApplication application)
	{
		// A version string that does not parse falls back to 2020, which is below 2024, so the
		// Toposolid check is skipped.
		if (!int.TryParse(application.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
		{
			return 2020;
		}
		return result;
	}
}
