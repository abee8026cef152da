/*
 * Runs GeometryFilters.ProcessElement on each given element inside one transaction group,
 * assimilated so all their changes form a single undo step.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class TransactionRunner
{
    public TransactionRunner(List<Element> elements)
    {
        using (var group = new TransactionGroup(RevitContext.ActiveDocument))
        {
            group.Start(LanguageResources.Translate("StatTransactionTerracing"));
            foreach (var element in elements)
            {
                GeometryFilters.ProcessElement(element);
            }
            group.Assimilate();
        }
    }
}
