/*
 * Drives filled region creation from Revit floors. Floors come from the current selection, or from
 * a user pick when nothing suitable is selected; each is expanded by the floors factory into
 * IFloor outlines, and the generator draws one filled region per outline's boundaries. All regions
 * for one run are created inside a single transaction that is committed once at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FilledRegionMy.Entities;
using FilledRegionMy.Entities.Transactions;
using FilledRegionMy.Entities.Selection;
using FilledRegionMy.Utils.Extensions;

namespace FilledRegionMy.Services.Implementation
{
    public class RevitApplicationFacade : IApplicationFacade
    {
        private readonly IDocumentSelectorPrototype _selectorPrototype;
        private readonly IFloorsFactory _floorsFactory;
        private readonly IFilledRegionGenerator _filledRegionGenerator;
        private readonly ITransactionFactory _transactionFactory;

        public RevitApplicationFacade(IDocumentSelectorPrototype selectorPrototype,
            IFloorsFactory floorsFactory,
            IFilledRegionGenerator filledRegionGenerator,
            ITransactionFactory transactionFactory)
        {
            _selectorPrototype = selectorPrototype;
            _floorsFactory = floorsFactory;
            _filledRegionGenerator = filledRegionGenerator;
            _transactionFactory = transactionFactory;
        }

        public void CreateFilledRegionsByFloor( UIDocument uidoc)
        {
            var floors = SelectFloors(uidoc)
                .SelectMany(_floorsFactory.Create)
                .ToList();
            
            // When neither selection nor pick yields an outline, no transaction is opened.
            if(floors.IsEmpty()) return;
               var doc = uidoc.Document; 
                using(ITransaction t = _transactionFactory.StartTransaction(doc, "CreateFilledRegionsByFloor", false))
                {
                    foreach (var floor in floors)
                    {
                            _filledRegionGenerator
                            .CreateFilledRegion(uidoc, floor.FindBoundaries());
                    }
                    // One commit covers every region; an exception inside the loop leaves the
                    // using block before this commit.
                    t.Commit();
                }
            
        }

        /// <summary>
        /// Uses only the first outline from the factory; First throws when the factory yields none.
        /// </summary>
        public IList<CurveLoop> GetFloorBoundaries(Floor floor)
        {
            var floorOutlines = _floorsFactory.Create(floor);
            var list = floorOutlines.First().FindBoundaries();
            return list;
        }

        private IEnumerable<Floor> SelectFloors(UIDocument uidoc)
        {
            var selector = _selectorPrototype.Create(uidoc);

            var selectedFloors = selector.GetSelectedFloors();

            // Falls back to an interactive pick only when the pre-selection holds no floors.
            return selectedFloors.Any() ? selectedFloors : selector.SelectFloors();
        }
    }
}
