/*
 * An IReferenceSink that holds curve settings, a reference-set provider, two curve providers, a
 * curve store, app settings and a curve element store. The document and UI application fields are
 * not readonly, so they can be set after construction. ElementFilterCache keeps delegate slots
 * that map an Element to a Reference or to an ElementId.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class CurveElementPicker : IReferenceSink
{
	private readonly ICurveSettings curveSettings;

	private readonly IReferenceSetProvider referenceSetProvider;

	private Autodesk.Revit.DB.Document document;

	private UIApplication uiApplication;

	private readonly CurveProvider2 secondaryCurveProvider;

	private readonly CurveStore curveStore;

	private readonly CurveProvider curveProvider;

	private readonly IAppSettingsService appSettings;

	private readonly ICurveElementStore curveElementStore;

	[Serializable]
	private sealed class ElementFilterCache
	{
		public static readonly ElementFilterCache Instance = new ElementFilterCache();

		public static Func<Element, Reference> referenceFunc;

		public static Func<Element, ElementId> elementIdFunc;
	}
}
