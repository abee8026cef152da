using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.MultilangManagerNS;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Fixed GUID; changing it breaks the match with anything already stored under it.
/// </summary>
internal sealed class AppGuidProvider : IDocumentSetup
{
	private readonly Guid _guid = new Guid("B28EFAF0-80C1-4249-B08D-B7DEC5704172");
	private Document _document;

	/// <summary>
	/// Gives the current document's active view a work plane of its own: the plane through the
	/// view's origin, facing the viewer.
	/// </summary>
	public void Setup()
	{
		if (_document?.ActiveView == null) return;
		View view = _document.ActiveView;
		Plane plane = Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin);
		if (_document.IsModifiable)
		{
			view.SketchPlane = SketchPlane.Create(_document, plane);
			return;
		}
		using (Transaction transaction = new Transaction(_document, _guid.ToString()))
		{
			transaction.Start();
			view.SketchPlane = SketchPlane.Create(_document, plane);
			transaction.Commit();
		}
	}

	public void Setup(Document document)
	{
		_document = document;
		Setup();
	}
}

/// <summary>
/// Failure definition shown when a sketch is invalid, with a resolution text for quitting the
/// sketch.
/// </summary>
internal sealed class SketchErrorMessages : WallTypeDuplicator2
{
	public SketchErrorMessages()
	{
		FailureGuid = new Guid(StringCache.cwc(1629208713));
		FailureDescription = Log.Translate2(MultiLangKey.MsgSketchIsInvalid);
		ResolutionText = Log.Translate2(MultiLangKey.MsgQuitSketching);
	}
}
