/*
 * Picks or creates the family that holds the wall-based types and copies family types between
 * families, all inside the Revit project document that owns the walls. GetFam checks whether any
 * wall in the list carries a "BldrIsNew" parameter. If none does, it loads a new family through
 * FamilyDocs. If one does, it reuses an existing family found by CopyElementsFromAnotherSequences,
 * which matches each type's "BldrWallId" value against the walls' ids. The two copy methods open
 * families with EditFamily, change the family documents in transactions, then write the reloaded
 * family back through their ref parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using WalEditorAdvanced.FamilyWork;

namespace WalEditorAdvanced.OldInstancesWork
{
   public static class Copier
   {

      /// <summary>
      /// oldFams is always assigned. It stays empty on the new-family path and is filled only by
      /// CopyElementsFromAnotherSequences.
      /// </summary>
      public static Family GetFam(List<(Wall, List<Solid>, List<Solid>)> lst, out List<Family> oldFams)
      {
         oldFams = new ();
         // isNewBldr is true only when no wall in the list has a "BldrIsNew" parameter. The list
         // must be non-empty, since the next line reads its first wall.
         bool isNewBldr = lst.Select(x => x.Item1.GetParameters("BldrIsNew")).Where(x => x.Count != 0).ToList().Count == 0;
         Document doc = lst[0].Item1.Document;
         Family fam;
         if(isNewBldr)
         {
            // Both FamilyDocs arguments come from static Transmitter fields, so these must be set
            // before this method is called.
            FamilyDocs docs = new FamilyDocs( Transmitter.uiapp, Transmitter.pathToRFT );
            docs.LoadFamilyToProjectDocument( doc, string.Empty, null );
            fam = docs.family;
         }
         else
         {
            CopyElementsFromAnotherSequences( doc, lst, out fam, out oldFams );
         }
         return fam;
      }

      /// <summary>
      /// Unlike the other overload, this one always loads a new family and never looks for an
      /// existing one.
      /// </summary>
      public static Family GetFam(List<Wall> lst)
      {
         Document doc = lst[0].Document;

         FamilyDocs docs = new FamilyDocs( Transmitter.uiapp, Transmitter.pathToRFT );
         docs.LoadFamilyToProjectDocument( doc, string.Empty, null );
         return docs.family;

      }

      /// <summary>
      /// Chooses rezfam from the project's families that have a "BldrIsNew" parameter. Matching
      /// families are kept in collector order. The first match becomes rezfam, and any later
      /// matches go to oldFams. Example: families A, B and C, where only B and C have a type whose
      /// BldrWallId equals a wall id, give rezfam = B and oldFams = [C].
      /// </summary>
      public static void CopyElementsFromAnotherSequences(
         Document doc,
         List<(Wall, List<Solid>, List<Solid>)> lst,
         out Family rezfam,
         out List<Family> oldFams )
      {
         List<Family> fams = new FilteredElementCollector( doc )
            .WherePasses( new ElementClassFilter( typeof( Family ) ) )
            .Cast<Family>()
            .ToList()
            .Where( family => family.GetParameters( "BldrIsNew" ).Count > 0 )
            .ToList();
         var filFams = new List<Family>();
         oldFams = new List<Family>();
         // This is only the fallback. If no family matches a wall, rezfam stays as the first
         // "BldrIsNew" family, or null when there is none.
         if(fams.Count == 0)
         {
            rezfam = null;
         }
         else
         {
            rezfam = fams[0];
         }

         foreach(var fam in fams)
         {
            for(int i = 0; i < lst.Count; i++)
            {
               string idWall = lst[i].Item1.Id.ToString();

               // Reads index 0 of each symbol's "BldrWallId" parameters, so every symbol of these
               // families must have that parameter. Its value string is compared with the wall's
               // ElementId text.
               bool isIns = fam.GetFamilySymbolIds().ToList().Select( id => doc.GetElement( id ) ).ToList().Where
                  ( elem => elem.GetParameters( "BldrWallId" )[0].AsValueString().Equals( idWall ) ).ToList().Cast<FamilySymbol>().ToList().Count > 0;

               // The Contains check keeps a family from being added twice when several walls match
               // it.
               if(isIns && !filFams.Contains( fam ))
               {
                  filFams.Add( fam );
               }
            }

         }

         if(filFams.Count > 1)
         {
            rezfam = filFams[0];
            for(int i = 1; i < filFams.Count; i++)
            {
               oldFams.Add( filFams[i] );
            }

         }

         if(filFams.Count == 1)
         {
            rezfam = filFams[0];
         }
      }

      /// <summary>
      /// Uses the same matching as the overload above but does not collect the extra families.
      /// </summary>
      public static void CopyElementsFromAnotherSequences(
       Document doc,
       List<Wall> walls,
       out Family rezfam )
      {
         List<Family> fams = new FilteredElementCollector( doc )
            .WherePasses( new ElementClassFilter( typeof( Family ) ) )
            .Cast<Family>()
            .ToList()
            .Where( family => family.GetParameters( "BldrIsNew" ).Count > 0 )
            .ToList();
         var filFams = new List<Family>();
         if(fams.Count == 0)
         {
            rezfam = null;
         }
         else
         {
            rezfam = fams[0];
         }

         foreach(var fam in fams)
         {
            for(int i = 0; i < walls.Count; i++)
            {
               string idWall = walls[i].Id.ToString();

               bool isIns = fam.GetFamilySymbolIds().ToList().Select( id => doc.GetElement( id ) ).ToList().Where
                  ( elem => elem.GetParameters( "BldrWallId" )[0].AsValueString().Equals( idWall ) ).ToList().Cast<FamilySymbol>().ToList().Count > 0;

               if(isIns && !filFams.Contains( fam ))
               {
                  filFams.Add( fam );
               }
            }

         }

         // With one match or several, the first matching family wins, and the rest are dropped.
         if(filFams.Count > 1)
         {
            rezfam = filFams[0];
         }

         if(filFams.Count == 1)
         {
            rezfam = filFams[0];
         }
      }


      /// <summary>
      /// Both family documents must be opened before the transaction starts, because only famDoc is
      /// changed inside it.
      /// </summary>
      public static void CopySymbolsToAnotherFamily( Document doc, Family sourceFamily, ref Family targetFamily )
      {
         Document famDoc = doc.EditFamily( targetFamily );
         Document sourceFamDoc = doc.EditFamily( sourceFamily );
         using var transaction = new Transaction( famDoc, "Creation of Family Type in loaded Family" );
         transaction.Start();
         // Copies only the elements of class Family, meaning the families nested in the source,
         // with an identity transform.
         ICollection<ElementId> elemIds = new FilteredElementCollector( sourceFamDoc )
            .WherePasses( new ElementClassFilter( typeof( Family ) ) )
            .Cast<Family>()
            .Select( f => f.Id )
            .ToList();
         ElementTransformUtils.CopyElements( sourceFamDoc, elemIds, famDoc, Transform.Identity, new CopyPasteOptions() );
         transaction.Commit();

         // The edited family is loaded back into the project, and the caller's reference is
         // replaced with the result.
         targetFamily = FamilyLoader.ReLoad( doc, famDoc );
      }

      public static void CopySymbolToAnotherFamily( Document doc, ref Family targetFamily, FamilySymbol symb )
      {
         Family sourceFamily = symb.Family;
         try
         {
            Document famDoc = doc.EditFamily( targetFamily );
            Document sourceFamDoc = doc.EditFamily( sourceFamily );

            var ids = new List<ElementId>();
            FamilyManager mng = sourceFamDoc.FamilyManager;
            // For each source type, the current type is switched so that the "Type Name" value of
            // that type can be read. It is then restored in a second transaction, so the source
            // document keeps its original current type after the loop.
            foreach(FamilyType ft in mng.Types)
            {
               FamilyParameter fp = mng.get_Parameter( "Type Name" );
               FamilyType currentType = mng.CurrentType;

               using var transaction1 = new Transaction( sourceFamDoc, "Creation of Family Type in loaded Family" );
               transaction1.Start();
               mng.CurrentType = ft;
               // The value of the "Type Name" parameter is read as an element id and, for the type
               // named like symb, used as a FamilySymbol.
               ElementId id = ft.AsElementId( fp );
               if(ft.Name == symb.Name)
               {
                  mng.CurrentType = currentType;
                  var sm = sourceFamDoc.GetElement( id ) as FamilySymbol;
                  transaction1.Commit();
                  // The family of that symbol is loaded into the target family document, and the
                  // loaded family's id is kept for placement in the next transaction.
                  Document oneSymbDoc = sourceFamDoc.EditFamily( sm.Family );
                  Family sol = FamilyLoader.Load( famDoc, oneSymbDoc, string.Empty );
                  oneSymbDoc.Close( false );
                  ids.Add( sol.Id );
               }
               else
               {
                  transaction1.Commit();
               }
               using var transaction2 = new Transaction( sourceFamDoc, "Creation of Family Type in loaded Family" );
               transaction2.Start();
               mng.CurrentType = currentType;
               transaction2.Commit();
            }

            using(var transaction3 = new Transaction( famDoc, "Creation of Family Type in loaded Family" ))
            {
               transaction3.SetSwallowOption();
               transaction3.Start();

               foreach(var id in ids)
               {
                  FamilyParameter fp_symbName = null;
                  // The "Type Name" parameter is created only if it is missing, as a non-instance
                  // parameter of the Generic Model category.
                  var pairs = famDoc.FamilyManager.Parameters.Cast<FamilyParameter>().ToList().Any( fp => fp.Definition.Name.Equals( "Type Name" ) );
                  if(!pairs)
                  {
                     fp_symbName = famDoc.FamilyManager.AddParameter( "Type Name", GroupTypeId.Geometry, Category.GetCategory( famDoc, BuiltInCategory.OST_GenericModel ), false );
                  }
                  else
                  {
                     fp_symbName = famDoc.FamilyManager.get_Parameter( "Type Name" );
                  }

                  var solid = famDoc.GetElement( id ) as Family;
                  FamilyTypeSet fts = famDoc.FamilyManager.Types;
                  FamilyType oldType = null;
                  // A type named like symb is reused if one exists. Otherwise it is created, so
                  // repeated calls do not duplicate the type.
                  foreach(FamilyType ft in fts)
                  {
                     if(ft.Name == symb.Name)
                     {
                        oldType = ft;
                        break;
                     }
                  }
                  if(oldType == null)
                  {
                     oldType = famDoc.FamilyManager.NewType( symb.Name );
                  }
                  famDoc.FamilyManager.CurrentType = oldType;
                  // An instance of the loaded family's first symbol is placed at the origin. The
                  // "Type Name" parameter is then set to that symbol and bound to the instance's
                  // parameter, so that the type selects the nested symbol.
                  var symb2 = famDoc.GetElement( solid.GetFamilySymbolIds().First() ) as FamilySymbol;
                  symb2.Activate();
                  FamilyInstance fin = famDoc.FamilyCreate.NewFamilyInstance( new XYZ( 0, 0, 0 ), symb2, StructuralType.NonStructural );
                  famDoc.FamilyManager.Set( fp_symbName, symb2.Id );
                  famDoc.FamilyManager.AssociateElementParameterToFamilyParameter( fin.get_Parameter( (BuiltInParameter)( -1002008 ) ), fp_symbName );

               }

               transaction3.Commit();
            }

            // The target family is reloaded into the project before its document is closed without
            // saving.
            targetFamily = FamilyLoader.ReLoad( doc, famDoc );

            famDoc.Close(false);
         }
         catch(Exception error)
         {
            // Any exception ends the method with no further action. If the failure happens before
            // the reload, targetFamily keeps its old value.
            error.Message.ToString();
         }

      }
   }
}
