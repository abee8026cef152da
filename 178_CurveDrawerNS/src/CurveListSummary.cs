using CurveDrawerNS.Entities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveListSummary
{
    public List<CurveChain> items = new List<CurveChain> { };

    public string summary = string.Empty;
    
    public CurveListSummary(IList<CurveChain> chains)
    {
        // Copies the list so later changes to the caller's list do not alter items.
        items = chains.Select(x => x).ToList();
        // Chains are joined with the translated separator text, in input order.
        summary = String.Join("".deTr(), items.Select(x => x.ToString()));
    }
}
