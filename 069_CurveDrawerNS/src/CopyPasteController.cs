/*
 * Holds a list of Revit curves with an offset, a copy-paste listener and a change callback, and
 * takes a curve settings store at construction.
 */
using Autodesk.Revit.DB;
using CopyPastemanagerNS.Entities.CopyPasteListenerNS;
using System;
using System.Collections.Generic;

internal sealed class CopyPasteController : ICurveListHolder
{
	private readonly CurveSettingsStore settingsStore;

	private ICopyPasteListener copyPasteListener;

	private double offset;

	private IList<Curve> curves;

	private Action curvesChanged;

	public CopyPasteController(CurveSettingsStore settingsStore)
	{
		this.settingsStore = settingsStore;
	}
}
