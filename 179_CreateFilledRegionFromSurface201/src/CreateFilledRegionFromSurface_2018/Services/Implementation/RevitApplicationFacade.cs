/*
 * Runs the filled-region command. It takes floors from the current selection or, if none are
 * selected, through a fresh selection, and expands each floor into floor abstractions. It then
 * creates one filled region per abstraction from its boundaries, all inside a single transaction.
 * Every collaborator is passed in through the constructor.
 */
using System.Linq;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2018.Entities;
using CreateFilledRegionFromSurface_2018.Entities.Selection;
using CreateFilledRegionFromSurface_2018.Entities.Geometry;
using CreateFilledRegionFromSurface_2018.Entities.Transactions;
using CreateFilledRegionFromSurface_2018.Utils.Extensions;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Services.Implementation
{
   public class RevitApplicationFacade : IApplicationFacade
   {
      private readonly IDocumentSelectorPrototype _selectorPrototype;
      private readonly IFloorsFactory _floorsFactory;
      private readonly IFilledRegionGenerator _filledRegionGenerator;
      private readonly ITransactionFactory _transactionFactory;
      

      public RevitApplicationFacade(IDocumentSelectorPrototype selectorPrototype, IFloorsFactory floorsFactory,
         IFilledRegionGenerator filledRegionGenerator, ITransactionFactory transactionFactory)
      {
         _selectorPrototype = selectorPrototype;
         _floorsFactory = floorsFactory;
         _filledRegionGenerator = filledRegionGenerator;
         _transactionFactory = transactionFactory;

      }

      public void CreateFilledRegionsByFloor(UIDocument uidoc)
      {
         // ToList runs the factory once per floor, so the emptiness check and the loop below work
         // on the same result.
         var floors = Select(uidoc)
            .SelectMany(_floorsFactory.Create)
            .ToList();

         // When there is nothing to process, no transaction is opened.
         if (floors.IsEmpty())
         {
            return;
         }
         
         var doc = uidoc.Document;
         // All regions share one transaction and are committed together. If a generator call
         // throws, Commit is skipped and the transaction is only disposed.
         using (var transaction = _transactionFactory.StartTransaction(doc,"Create Filled Regions"))
         {
            foreach (var floor in floors)
            {
               _filledRegionGenerator.CreateFilledRegion(uidoc, floor.FindBoundaries());
            }
            transaction.Commit();
            
         }
      }

      public IList<CurveLoop> GetFloorBoundaries(Floor floor)
      {
         // First throws InvalidOperationException if the factory yields no abstraction for this
         // floor. When it yields several, only the first is used.
         return _floorsFactory.Create(floor).First().FindBoundaries();
      }

      private IEnumerable<Floor> Select(UIDocument uidoc)
      {
         // A new selector is created on each call and bound to the given document.
         var documentSelector = _selectorPrototype.Create(uidoc);

         var floors = documentSelector.GetSelectedFloors();

         if (!floors.Any())
         {
            return documentSelector.SelectFloors();
         }

         return floors;
      }
   }
}
