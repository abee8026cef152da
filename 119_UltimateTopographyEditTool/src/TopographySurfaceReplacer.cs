/*
 * Replaces a topography surface with a newly created copy built from its points, all inside one
 * transaction. Clone stores the surface and its document in fields.
 * PerformWithMassTopographyMaskDeleter then creates the new surface, passes the new and old pair
 * to the injected helpers, links their ids and deletes the old surface. Afterwards the linker is
 * unlinked and the new surface is wrapped in a TopographySurfaceModel, whose id receives the
 * initial settings.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographySurfaceReplacer : ITransformer
{
	private readonly IElementPairHandler _AnchorTopographyTypeSetter;
	private readonly IElementLinker _TopographySettingsSetter;
	private readonly ISurfaceComparer _TopographyParameterCopier;
	private readonly IInterfaceManager _InterfaceManager;
	private readonly IRTreeXYZComparer _TheXOrderConcerns;
	/// <summary>
	/// Set by InitialieFields on each Clone call and read by PerformWithMassTopographyMaskDeleter,
	/// so they must be set first and hold only the latest surface.
	/// </summary>
	private Autodesk.Revit.DB.Architecture.TopographySurface TopographySurface;
	private Document Document;

	public TopographySurfaceReplacer(
		IElementPairHandler _TopographyTypeSetter,
		ISurfaceComparer _TopographyParameterCopier,
		IElementLinker _TopographySettingsSetter,
		IInterfaceManager _InterfaceManager,
		IRTreeXYZComparer _TheXOrderConcerns

		)
	{
		this._AnchorTopographyTypeSetter = _TopographyTypeSetter;
		this._TopographySettingsSetter = _TopographySettingsSetter;
		this._TopographyParameterCopier = _TopographyParameterCopier;
		this._InterfaceManager = _InterfaceManager;
		this._TheXOrderConcerns = _TheXOrderConcerns;
	}

	public ITopographyElement Clone(ITopographyElement _Element)
	{
		// Any element type other than TopographySurface is returned unchanged, and no transaction
		// is opened.
		if (!_Element.Type.Equals(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface))
			return _Element;
		var _TopographyToBeDeleted = _Element.Document.GetElement(_Element.Id) as Autodesk.Revit.DB.Architecture.TopographySurface;

		InitialieFields(_TopographyToBeDeleted);

		// If a step throws before Commit, disposing the started transaction rolls the changes
		// back, leaving the old surface in place.
		using (var _Transaction = new Transaction(Document))
		{
			_Transaction.Start("_______________");

			var ExTopography = PerformWithMassTopographyMaskDeleter();
			ItsJustWrong();
			var NewAnchor = new TopographySurfaceModel(Document, ExTopography);
			ItsJustWrong(NewAnchor);
			_Transaction.Commit();
			return NewAnchor;
		}
	}

	private void ItsJustWrong(TopographySurfaceModel NewAnchor)
	{
		_InterfaceManager.SetIniTopoSettings(NewAnchor.Id);
	}

	private void ItsJustWrong()
	{
		_TopographySettingsSetter.Unlink();
	}

	private Autodesk.Revit.DB.Architecture.TopographySurface PerformWithMassTopographyMaskDeleter()
	{

		var Points = TopographySurface.GetPoints();

		// Points are made distinct within a 0.00001 tolerance and ordered by the comparer before
		// the surface is created; the true flag is passed straight through to it.
		var OrderedXYZPoints = _TheXOrderConcerns.InitialiseAndDistinct(Points, 0.00001d, true);

		var NewTopographySurface = Autodesk.Revit.DB.Architecture.TopographySurface.Create(Document, OrderedXYZPoints);
		_AnchorTopographyTypeSetter.HandleElementPair(NewTopographySurface, TopographySurface);
		this.ItsJustWrongAgain(NewTopographySurface, TopographySurface);
		
		// Both ids are linked while the old surface still exists; it is deleted on the next line,
		// and ItsJustWrong() undoes the link after this method returns.
		_TopographySettingsSetter.LinkElements(
			(TopographySurface as Element).Id,
			(NewTopographySurface as Element).Id
			);
		Document.Delete((TopographySurface as Element).Id);

		return NewTopographySurface;
	}

	private void ItsJustWrongAgain(Autodesk.Revit.DB.Architecture.TopographySurface NewTopographySurface, Autodesk.Revit.DB.Architecture.TopographySurface TopographySurface)
	{
		
		_TopographyParameterCopier.CompareSurfaces(NewTopographySurface, TopographySurface);
	}

	private void InitialieFields(Autodesk.Revit.DB.Architecture.TopographySurface _TopographyToBeDeleted)
	{
		this.TopographySurface = _TopographyToBeDeleted;
		this.Document = ((Element)_TopographyToBeDeleted).Document;
	}
}
