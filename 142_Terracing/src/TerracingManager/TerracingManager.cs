/*
 * Runs TerracingSliced.Terracing on each source element in list order inside one transaction
 * group, assimilated so the whole batch forms one undoable operation.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Terracing.Entities;
using Terracing.Common;
using Terracing.Tools;

namespace Terracing.TerracingManager
{
    class TerracingManager
    {
        public TerracingManager(List<Element> sourceElements)
        {
            using (var tg = new TransactionGroup(GlobalVars.Doc))
            {
                tg.Start(MLService.Translate("titleTerracingSlope"));

                foreach (var sourceElement in sourceElements)
                {
                    TerracingSliced.Terracing(sourceElement);
                }

                tg.Assimilate();
            }
        }
    }
}
