/*
 * Tracks the faces a user picks in a Revit document and toggles their highlight, either for a
 * whole face area or for one mesh sub-area, depending on the add-face mode. Each picked reference
 * is matched against a per-document list of AddFaceElement objects, and the factory builds a new
 * one when none matches. Init must run before any other method, since it sets the document and
 * creates that list. Unhighlighting a sub-area and clearing all highlights delete the marker topo
 * points and any still-live shape elements from the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FacesAdderSelectionProviderNS
{
	internal class NewFacesAdderSelectionProvider : IFacesAdderSelectionProvider
	{
		private readonly IAddFaceElementFactory _addFaceElementFactory;
		private readonly IViewModelManager _viewModelManager;
		private readonly ITopoPointsDeleter _topoPointsDeleter;
		private Document _doc;
		private IList<AddFaceElement> _elemList;
		private AddFaceProperties _lastProperties;

		public NewFacesAdderSelectionProvider( IAddFaceElementFactory addFaceElementFactory,
			IViewModelManager                                           viewModelManager )
		{
			_addFaceElementFactory = addFaceElementFactory;
			_viewModelManager = viewModelManager;
			_topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
		}
		public void Proceed( Reference reference )
		{
			// The mode comes from IoCContainer.ViewModelManager, not the injected
			// _viewModelManager. Any mode other than the two handled here throws.
			switch ( IoCContainer.ViewModelManager.GetAddFaceMode() )
			{
				case Common.EnumsNS.AddFaceMode.WholeFace:
					ProceedWholeFace( reference );
					break;
				case Common.EnumsNS.AddFaceMode.SpecifyMesh:
					ProceedSpecifyMesh( reference );
					break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		private void ProceedSpecifyMesh( Reference reference )
		{
			AddFaceElement addFaceElement = GetOrCreateAddFaceElement( reference );
			ISubArea       subArea        = addFaceElement?.GetSubArea( reference );
			// A null result means no element or no sub-area was found for the reference, so
			// nothing is toggled.
			if ( subArea is null )
				return;

			// Turning a sub-area off goes through UnhighlightSubArea, which removes objects from
			// the document, while the whole-face path only calls area.UnHighlight.
			if ( subArea.IsHighlighted() )
				UnhighlightSubArea( subArea );
			else
				subArea.Highlight();
		}
		private void UnhighlightSubArea( ISubArea subArea )
		{
			IList<ITopoPoint>       topoPoints = subArea.GetTopoPoints();
			ElementId               dsId       = subArea.GetDirShapeElemId();
			_topoPointsDeleter.Delete( _doc, topoPoints );
			// The shape element is deleted only if its id still resolves to a live element in
			// _doc.
			if ( IsValidId( dsId ) )
				_doc.Delete( dsId );
		}
		/// <summary>
		/// Returns true only for a non-null id that is not InvalidElementId and whose element
		/// exists in _doc and reports IsValidObject.
		/// </summary>
		private bool IsValidId( ElementId id )
		{
			if ( id is not null )
				if ( !id.Equals( ElementId.InvalidElementId ) )
				{
					Element elem = _doc.GetElement( id );
					return elem is not null && elem.IsValidObject;
				}
			return false;
		}
		private void ProceedWholeFace( Reference reference )
		{
			AddFaceElement addFaceElement = GetOrCreateAddFaceElement( reference );
			AddFaceArea    area           = addFaceElement?.GetArea( reference );

			if ( area is null )
				return;

			if ( area.IsHighlighted() )
				area.UnHighlight();
			else
				area.Highlight();
		}

		private AddFaceElement GetOrCreateAddFaceElement( Reference reference )
		{
			AddFaceElement addFaceElement = GetAddFaceElement( reference );
			if ( addFaceElement == null ) addFaceElement = CreateAddFaceElement( reference );
			return addFaceElement;
		}
		private AddFaceElement CreateAddFaceElement( Reference reference )
		{
			AddFaceElement addFaceElement = _addFaceElementFactory.Create( _doc, reference );
			_elemList.Add( addFaceElement );
			return addFaceElement;
		}

		private AddFaceElement GetAddFaceElement( Reference reference )
		{
			// Matching uses AreSameReference and takes the first hit, so picking the same face
			// again reuses its element and highlight state.
			return _elemList.FirstOrDefault( x => x.AreSameReference( reference ) );
		}
		public void Init( Document doc )
		{
			_doc = doc;
			_elemList = new List<AddFaceElement>();
		}
		public void RehighlightSelected()
		{
			// Redrawing happens only when the add-face properties differ from the last call; the
			// first call always redraws.
			if ( !ArePropertiesChanged() )
				return;
			// ReHighlight yields the old markers, which are deleted only after every element has
			// been redrawn.
			List<ITopoPoint> oldMarks = _elemList.SelectMany( s => s.ReHighlight() ).ToList();
			_topoPointsDeleter.Delete( _doc, oldMarks );
		}
		private bool ArePropertiesChanged()
		{
			// With no stored settings this reports a change and stores the current ones as the
			// baseline.
			if ( _lastProperties == null )
			{
				_lastProperties = _viewModelManager.GetAddFaceProperties();
				return true;
			}
			AddFaceProperties currentProperties = _viewModelManager.GetAddFaceProperties();
			bool              areSame           = _lastProperties.AreEqual( currentProperties );
			// The baseline moves to the current values on every call, so a given change is
			// reported just once.
			_lastProperties = currentProperties;
			return !areSame;
		}
		public IList<ITopoPoint> GetHighlightedTopoPoints()
		{
			var hightlightedAreas = _elemList.SelectMany( s => s.Areas );
			// Only highlighted sub-areas contribute points, and each point passes through Clone
			// before it is returned.
			return hightlightedAreas.SelectMany( s => s.SubAreas ).Where( x => x.IsHighlighted() )
				.SelectMany( s => s.GetTopoPoints() )
				.Select( s => s.Clone() ).ToList();
		}
		public void UnhighlightAll()
		{
			// Only document objects are deleted here; _elemList and its entries are kept.
			List<ITopoPoint> oldMarks = _elemList.SelectMany( s => s.GetTopoPoints() ).ToList();
			_topoPointsDeleter.Delete( _doc, oldMarks );

			// Ids whose elements are already gone are filtered out, and Delete is skipped when
			// none remain.
			List<ElementId> ids = _elemList.SelectMany( s => s.GetDirShapeIds() ).Where( IsValidId ).ToList();
			if ( ids.Any() ) _doc.Delete( ids );
		}
		public bool ArePointsAny()
		{
			return _elemList.Any( x => x.ArePointsAny() );
		}
	}
}
