/*
 * Measures the planar X and Y extent of Revit family geometry by opening each family for editing,
 * taking the bounding boxes of the model elements in the first non-template view, and reducing
 * them to widths. The three constructors differ in scope: one symbol with its type made current
 * inside a transaction group that is rolled back, one family as it opens, or the union over a list
 * of families. Each family document opened here is closed without saving after measurement.
 * Results are read through DifferX, DifferY and DifferXY, which stay zero when nothing is
 * measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities
{
	public class EnvBoundingBox
	{
		/// <summary>
		/// Family document returned by EditFamily; calculate2DBB and calculate3DBB read from it, so
		/// it must be set before they run. In the list constructor it is reassigned per family and
		/// ends holding the last document, already closed.
		/// </summary>
		private Document _iniFamilyDoc = null;
		/// <summary>
		/// Mean of the X and Y widths when both are measured, otherwise the one width that was
		/// measured; for example widths 4 and 2 give 3.
		/// </summary>
		private double _differXY = 0;
		private double _differX = 0;
		private double _differY = 0;

		/// <summary>
		/// EditFamily opens a separate family document; the inner transaction makes the type named
		/// like the symbol current so the measurement runs against that type's values, and the
		/// group rollback later undoes that switch.
		/// </summary>
		public EnvBoundingBox( FamilySymbol iniFamilySymbol, BBMode bbMode )
		{
			Document currDoc = iniFamilySymbol.Document;
			string symbolName = iniFamilySymbol.Name;
			try
			{
				_iniFamilyDoc = currDoc.EditFamily( iniFamilySymbol.Family );

				using( TransactionGroup tgroup = new TransactionGroup( _iniFamilyDoc ) )
				{
					tgroup.Start( StringTable.jc( 521925938 ) );
					using( Transaction trans = new Transaction( _iniFamilyDoc ) )
					{
						trans.Start( StringTable.jc( 521925922 ) );
						// With a single type there is nothing to switch. FirstOrDefault yields
						// null when no type matches the symbol name.
						if( _iniFamilyDoc.FamilyManager.Types.Size > 1 )
							_iniFamilyDoc.FamilyManager.CurrentType =
								_iniFamilyDoc.FamilyManager.Types.Cast<FamilyType>().
								Where( item => object.Equals( item.Name, symbolName ) ).FirstOrDefault();
						trans.Commit();
					}

					// Any exception in the calculation is swallowed, leaving the widths at zero; a
					// BBMode value other than these two measures nothing.
					switch( bbMode )
					{
						case BBMode.Mode2D:
							try
							{
								calculate2DBB();
							}
							catch( System.Exception )
							{ }
							break;
						case BBMode.Mode3D:
							try
							{
								calculate3DBB();
							}
							catch( System.Exception )
							{ }
							break;
					}

					// Rolling back the group discards the type change, so the family document
					// holds no pending edits when it is closed.
					tgroup.RollBack();
				}

			}
			finally
			{
				// The IsValidObject check keeps Close from running on a document that is no longer
				// valid; Close(false) discards changes.
				if( _iniFamilyDoc != null )
				{
					if( _iniFamilyDoc.IsValidObject == true )
						_iniFamilyDoc.Close( false );
				}
			}
		}

		/// <summary>
		/// Measures the family with whatever type is current when EditFamily opens it; no
		/// transaction or type switch is made here, and the document is closed without saving
		/// afterwards.
		/// </summary>
		public EnvBoundingBox( Family iniFamily, BBMode bbMode )
		{
			Document currDoc = iniFamily.Document;
			_iniFamilyDoc = currDoc.EditFamily( iniFamily );

			switch( bbMode )
			{
				case BBMode.Mode2D:
					try
					{
						calculate2DBB();
					}
					catch( System.Exception )
					{ }
					break;
				case BBMode.Mode3D:
					try
					{
						calculate3DBB();
					}
					catch( System.Exception )
					{ }
					break;
			}

			_iniFamilyDoc.Close( false );
		}

		/// <summary>
		/// Accumulates one box across every family. The list must be non-empty, since First()
		/// throws InvalidOperationException on an empty list, and every family is opened through
		/// the document of the first.
		/// </summary>
		public EnvBoundingBox( List<Family> families )
		{
			_differXY = 0;
			_differX = 0;
			_differY = 0;

			Document currDoc = families.First().Document;

			double minX = Double.MaxValue;
			double minY = Double.MaxValue;
			double maxX = Double.MinValue;
			double maxY = Double.MinValue;
			bool isMinXSetted = false;
			bool isMaxXSetted = false;
			bool isMinYSetted = false;
			bool isMaxYSetted = false;
			foreach( var f in families )
			{
				// Each family is opened, measured and closed before the next, so at most one
				// family document from this loop is open at a time.
				_iniFamilyDoc = currDoc.EditFamily( f );
				try
				{
					FilteredElementCollector colCurManViews = new FilteredElementCollector( _iniFamilyDoc );
					// First() throws when the family has no non-template view; the catch then
					// skips this family, which adds nothing to the extents.
					var manView = colCurManViews.OfClass( typeof( View ) ).Cast<View>().
						Where( item => !item.IsTemplate ).First();

					FilteredElementCollector col = new FilteredElementCollector( _iniFamilyDoc, manView.Id );
					// Keeps instance elements in that view that are not view-specific and not
					// dimensions, so annotations do not widen the box.
					var docElements = from elem in col.WhereElementIsNotElementType()
									  where elem.ViewSpecific == false
									  where !( elem is Autodesk.Revit.DB.Dimension )
									  select elem;

					var elementsCollection = docElements.ToList();
					foreach( Element curElem in elementsCollection )
					{
						// Elements with no box in the view return null and are skipped. Min and
						// max are tracked per axis across all boxes, e.g. boxes spanning X 0..2
						// and 1..4 give minX 0 and maxX 4.
						var curElemBB = curElem.get_BoundingBox( manView );
						if( curElemBB != null )
						{
							XYZ maxPoint = curElemBB.Max;
							XYZ minPoint = curElemBB.Min;
							if( minPoint.X < minX )
							{
								minX = minPoint.X;
								isMinXSetted = true;
							}
							if( minPoint.Y < minY )
							{
								minY = minPoint.Y;
								isMinYSetted = true;
							}
							if( maxPoint.X > maxX )
							{
								maxX = maxPoint.X;
								isMaxXSetted = true;
							}
							if( maxPoint.Y > maxY )
							{
								maxY = maxPoint.Y;
								isMaxYSetted = true;
							}
						}
					}
				}
				catch( System.Exception )
				{ }

				_iniFamilyDoc.Close( false );
			}

			// The tolerance is read from the Application of the document that owns the families,
			// which stays open. If no box was found, all values stay zero.
			if( isMaxXSetted && isMinXSetted && isMaxYSetted && isMinYSetted )
			{
				// Spans at or below ShortCurveTolerance are treated as zero. Example: X 0..4 and Y
				// 1..3 give DifferX 4, DifferY 2 and DifferXY 3.
				_differX = Math.Abs( maxX - minX );
				if( _differX <= currDoc.Application.ShortCurveTolerance ) _differX = 0;
				_differY = Math.Abs( maxY - minY );
				if( _differY <= currDoc.Application.ShortCurveTolerance ) _differY = 0;
				_differXY = ( _differX + _differY ) / 2;
			}
			else if( isMaxXSetted && isMinXSetted )
			{
				_differX = Math.Abs( maxX - minX );
				if( _differX <= currDoc.Application.ShortCurveTolerance ) _differX = 0;
				_differXY = _differX;
			}
			else if( isMaxYSetted && isMinYSetted )
			{
				_differY = Math.Abs( maxY - minY );
				if( _differY <= currDoc.Application.ShortCurveTolerance ) _differY = 0;
				_differXY = _differY;
			}
		}

		/// <summary>
		/// Setters let callers overwrite the measured values directly; nothing recomputes them.
		/// </summary>
		public double DifferXY
		{
			get
			{
				return _differXY;
			}
			set
			{
				_differXY = value;
			}
		}

		public double DifferX
		{
			get
			{
				return _differX;
			}
			set
			{
				_differX = value;
			}
		}

		public double DifferY
		{
			get
			{
				return _differY;
			}
			set
			{
				_differY = value;
			}
		}

		#region Helper Methods

			/// <summary>
			/// Measures the already opened _iniFamilyDoc in its first non-template view and writes
			/// the widths into the fields; exceptions, such as a missing view, propagate to the
			/// constructor, which swallows them.
			/// </summary>
			private void calculate2DBB()
			{
				double minX = Double.MaxValue;
				double minY = Double.MaxValue;
				double maxX = Double.MinValue;
				double maxY = Double.MinValue;
				bool isMinXSetted = false;
				bool isMaxXSetted = false;
				bool isMinYSetted = false;
				bool isMaxYSetted = false;
				FilteredElementCollector colCurManViews = new FilteredElementCollector( _iniFamilyDoc );
				var manView = colCurManViews.OfClass( typeof( View ) ).Cast<View>().
					Where( item => !item.IsTemplate ).First();

				FilteredElementCollector col = new FilteredElementCollector( _iniFamilyDoc, manView.Id );
				var docElements = from elem in col.WhereElementIsNotElementType()
								  where elem.ViewSpecific == false
								  where !( elem is Autodesk.Revit.DB.Dimension )
								  select elem;

				var elementsCollection = docElements.ToList();
				foreach( Element curElem in elementsCollection )
				{
					var curElemBB = curElem.get_BoundingBox( manView );
					if( curElemBB != null )
					{
						XYZ maxPoint = curElemBB.Max;
						XYZ minPoint = curElemBB.Min;
						if( minPoint.X < minX )
						{
							minX = minPoint.X;
							isMinXSetted = true;
						}
						if( minPoint.Y < minY )
						{
							minY = minPoint.Y;
							isMinYSetted = true;
						}
						if( maxPoint.X > maxX )
						{
							maxX = maxPoint.X;
							isMaxXSetted = true;
						}
						if( maxPoint.Y > maxY )
						{
							maxY = maxPoint.Y;
							isMaxYSetted = true;
						}
					}
				}

				if( isMaxXSetted && isMinXSetted && isMaxYSetted && isMinYSetted )
				{
					_differX = Math.Abs( maxX - minX );
					if( _differX <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differX = 0;
					_differY = Math.Abs( maxY - minY );
					if( _differY <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differY = 0;
					_differXY = ( _differX + _differY ) / 2;
				}
				else if( isMaxXSetted && isMinXSetted )
				{
					_differX = Math.Abs( maxX - minX );
					if( _differX <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differX = 0;
					_differXY = _differX;
				}
				else if( isMaxYSetted && isMinYSetted )
				{
					_differY = Math.Abs( maxY - minY );
					if( _differY <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differY = 0;
					_differXY = _differY;
				}
			}

		/// <summary>
		/// Runs the same steps as calculate2DBB, measuring only X and Y in the first non-template
		/// view, and writes the same three fields.
		/// </summary>
		private void calculate3DBB()
		{
			double minX = Double.MaxValue;
			double minY = Double.MaxValue;
			double maxX = Double.MinValue;
			double maxY = Double.MinValue;
			bool isMinXSetted = false;
			bool isMaxXSetted = false;
			bool isMinYSetted = false;
			bool isMaxYSetted = false;
			FilteredElementCollector colCurManViews = new FilteredElementCollector( _iniFamilyDoc );
			var manView = colCurManViews.OfClass( typeof( View ) ).Cast<View>().
				Where( item => !item.IsTemplate ).First();

			FilteredElementCollector col = new FilteredElementCollector( _iniFamilyDoc, manView.Id );
			var docElements = from elem in col.WhereElementIsNotElementType()
							  where elem.ViewSpecific == false
							  where !( elem is Autodesk.Revit.DB.Dimension )
							  select elem;

			var elementsCollection = docElements.ToList();
			foreach( Element curElem in elementsCollection )
			{
				var curElemBB = curElem.get_BoundingBox( manView );
				if( curElemBB != null )
				{
					XYZ maxPoint = curElemBB.Max;
					XYZ minPoint = curElemBB.Min;
					if( minPoint.X < minX )
					{
						minX = minPoint.X;
						isMinXSetted = true;
					}
					if( minPoint.Y < minY )
					{
						minY = minPoint.Y;
						isMinYSetted = true;
					}
					if( maxPoint.X > maxX )
					{
						maxX = maxPoint.X;
						isMaxXSetted = true;
					}
					if( maxPoint.Y > maxY )
					{
						maxY = maxPoint.Y;
						isMaxYSetted = true;
					}
				}
			}

			// When only one axis was bounded, DifferXY takes that axis's width and the other width
			// keeps its prior value.
			if( isMaxXSetted && isMinXSetted && isMaxYSetted && isMinYSetted )
			{
				_differX = Math.Abs( maxX - minX );
				if( _differX <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differX = 0;
				_differY = Math.Abs( maxY - minY );
				if( _differY <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differY = 0;
				_differXY = ( _differX + _differY ) / 2;
			}
			else if( isMaxXSetted && isMinXSetted )
			{
				_differX = Math.Abs( maxX - minX );
				if( _differX <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differX = 0;
				_differXY = _differX;
			}
			else if( isMaxYSetted && isMinYSetted )
			{
				_differY = Math.Abs( maxY - minY );
				if( _differY <= _iniFamilyDoc.Application.ShortCurveTolerance ) _differY = 0;
				_differXY = _differY;
			}
		}
	#endregion

	}
}
