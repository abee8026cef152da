/*
 * Finds blocks whose insertion origins coincide in plan. CheckOrigins rebuilds WrongOrigins on
 * each call and leaves it empty when no block list was given.
 */
using System.Collections.Generic;
using System.Linq;
using DWGR;

namespace DWGRCS.MVVM.DataValidation;

public class DataChecker : IOriginChecker
{
    private List<clBlocks> acadBlocks;

    public DataChecker(List<clBlocks> acadBlocks)
    {
        this.acadBlocks = acadBlocks;
    }

    /// <summary>
    /// Null until CheckOrigins first runs.
    /// </summary>
    public List<clBlocks> WrongOrigins;

    public void CheckOrigins()
    {
        WrongOrigins = new List<clBlocks>();
        if (acadBlocks != null)
        {
            foreach (var block in acadBlocks)
            {
                // Only X and Y are compared, with exact equality and no tolerance. For origins
                // (0,0), (0,0) and (5,1), the first two are collected and the third is not.
                var elementsWithSameColes = acadBlocks
                    .Where(x => x.Origin.X == block.Origin.X && x.Origin.Y == block.Origin.Y)
                    .ToList();

                // A block already collected is skipped, so a group of n coinciding blocks is added
                // once rather than n times.
                if (elementsWithSameColes != null && elementsWithSameColes.Count() > 1 && !WrongOrigins.Contains(block))
                {
                    WrongOrigins.Add(block);
                    foreach (var elementToAdd in elementsWithSameColes)
                    {
                        var address = !WrongOrigins.Contains(elementToAdd);
                        if (address )
                        {
                            WrongOrigins.Add(elementToAdd);
                        }
                    }
                }       
            }
        }
    }
}
