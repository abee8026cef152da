/*
 * Turns floors into filled regions. Floors in the current selection, or from the selector's second
 * method when nothing is selected, are expanded into IFloor wrappers by the factory, and each
 * wrapper's boundaries go to the generator. All regions are made inside one transaction, opened
 * only when there is at least one wrapper and committed after the loop. GetFloorBoundaries serves
 * a single floor with the first wrapper's boundaries.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FilledRegionMy.Entities;
using FilledRegionMy.Entities.Selection;
using FilledRegionMy.Entities.Transactions;
using FilledRegionMy.Utils.Extensions;

namespace FilledRegionMy.Services.Implementation
{
    public class RevitApplicationFacade : IApplicationFacade
    {
        private readonly IDocumentSelectorPrototype mySelectorPrototype;
        private readonly IFloorsFactory myFloorsFactory ;
        private readonly IFilledRegionGenerator myFilledRegionGenerator;
        private readonly ITransactionFactory myTransactionFactory;

        public RevitApplicationFacade(IDocumentSelectorPrototype selectorPrototype, 
            IFloorsFactory floorsFactory, 
            IFilledRegionGenerator filledRegionGenerator, 
            ITransactionFactory transactionFactory)
        {
            mySelectorPrototype = selectorPrototype;
            myFloorsFactory = floorsFactory;
            myFilledRegionGenerator = filledRegionGenerator;
            myTransactionFactory = transactionFactory;
        }

        public void CreateFilledRegionsByFloor(UIDocument uidoc)
        {
            List<IFloor> fs = GetSelectedFloors(uidoc)
                    .SelectMany(myFloorsFactory.Create)
                    .ToList();

            // Returning here means no transaction is started when there is nothing to draw.
            if (fs.IsEmpty())
            {
                return;
            }

            Document doc = uidoc.Document;

            using ITransaction tr = myTransactionFactory.StartTransaction(doc, "Создать кип 2", false);

            foreach (IFloor f in fs)
            {
                myFilledRegionGenerator.CreateFilledRegion(uidoc, f.FindBoundaries());
            }

            tr.Commit();
        }

        public IList<CurveLoop> GetFloorBoundaries(Floor floor)
        {
            IEnumerable<IFloor> fs = myFloorsFactory.Create(floor);

            // First() throws if the factory yields no wrapper for this floor, and any wrappers
            // after the first are ignored.
            IList<CurveLoop> result = fs.First().FindBoundaries();

            return result;
        }
        
        private IEnumerable<Floor> GetSelectedFloors(UIDocument uidoc)
        {
            IDocumentSelector selector = mySelectorPrototype.Create(uidoc);

            IReadOnlyCollection<Floor> selectedFloors = selector.GetSelectedFloors();
            // An empty selection falls back to the second method; a non-empty one is used as it
            // is.
            IEnumerable<Floor> floors = selectedFloors.Any() ? selectedFloors : selector.SelectFloors();

            return floors;
        }
    }
}
