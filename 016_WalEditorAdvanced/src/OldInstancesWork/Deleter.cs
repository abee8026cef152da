/*
 * Deletes Generic Model family types of one family whose names contain "Empty", inside a single
 * transaction, and never removes the last type. Example: three types, all named with "Empty", lose
 * the first two, and the third is kept.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.OldInstancesWork
{
   public static class Deleter
   {
      public static void delFamilyType(Document doc, Family familyMain)
      {
         using var transaction = new Transaction( doc, "Delete family types" );
         transaction.Start();
         // Types are matched to familyMain by family name, not by id.
         ICollection<FamilySymbol> familySymbols = new FilteredElementCollector( doc )
            .OfCategory( BuiltInCategory.OST_GenericModel)
            .OfClass( typeof( FamilySymbol ) )
            .Cast<FamilySymbol>()
            .Where( f => f.FamilyName == familyMain.Name )
            .ToList();
         int remaining = familySymbols.Count;
         foreach(FamilySymbol symbol in familySymbols)
         {
            // The remaining count is updated after each delete, so at least one type is always
            // kept.
            if(remaining > 1 && symbol.Name.Contains( "Empty" ))
            {
               doc.Delete( symbol.Id );
               remaining--;
            }
         }
         transaction.Commit();
      }

   }
}
