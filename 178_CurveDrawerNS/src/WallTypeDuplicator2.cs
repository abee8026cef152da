/*
 * Posts a failure whose only resolution deletes a freshly made wall type. Inside one transaction
 * it copies the first wall type in the document under an unused name. It then attaches a
 * DeleteElements resolution for the copy, posts the message and reports whether the commit
 * succeeded.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal class WallTypeDuplicator2 : DeleteFailureReporter
{
	public override bool PostDeleteFailure( Document document ,
											IList<ElementId> elementIds )
	{
		using( Transaction transaction = new Transaction( document ) )
		{
			transaction.Start( StringCache.Get( 1629208865 ) );

			FailureMessage message = new FailureMessage( new FailureDefinitionId( FailureGuid ) );
			Element wallType = DuplicateWallType( document );

			message.AddResolution( FailureResolutionType.DeleteElements ,
								   DeleteElements.Create( document ,
														  new List<ElementId> { wallType.Id } ) );

			document.PostFailure( message );

			return transaction.Commit().Equals( TransactionStatus.Committed );
		}
	}

	private Element DuplicateWallType( Document document )
	{
		IList<Element> wallTypes = new FilteredElementCollector( document ).OfClass( typeof( WallType ) ).ToElements();
		// The first collected wall type is the source of the duplicate; the names of all wall
		// types feed the uniqueness check.
		WallType wallType = (WallType) wallTypes.FirstOrDefault();
		List<string> names = wallTypes.Select( x => x.Name ).ToList();

		string name = GetUniqueName( StringCache.Get( 1629208819 ) ,
									 names );

		return wallType.Duplicate( name );
	}

	/// <summary>
	/// Returns the base name if it is free, or else appends 0, 1, 2 and so on; for example, with
	/// "W" and "W0" already taken the result is "W1".
	/// </summary>
	private string GetUniqueName( string baseName ,
								  List<string> names )
	{
		if( names.All( n => n != baseName ) )
			return baseName;

		return Enumerable.Range( 0 ,
								 int.MaxValue )
						 .Select( i => baseName + i )
						 .FirstOrDefault( n => !names.Contains( n ) );
	}
}
