/*
 * Classifies walls by whether the left-side points of their top and of their bottom each lie at
 * one height. Only lftTop and lftBot are read. The result is Top when only the top is level,
 * Bottom when only the bottom is level, Skewness when neither is, and Defect when both are.
 */
using System.Collections.Generic;
using WalEditorAdvanced.Enums;
using WalEditorAdvancedData;
using static WalEditorAdvancedData.WallData;

namespace WalEditorAdvanced.PointsWork
{
    internal static class WallFlatStateGetter
    {
        internal static FlatnessSides Run(PairLftRght data)
        {
            return Run(new List<PairLftRght>() { data });
        }

        internal static FlatnessSides Run(List<PairLftRght> data)
        {
            var x = GetWallFlatState(data, TopBottom.Top);
            var y = GetWallFlatState(data, TopBottom.Bottom);

            if (x && y)
                return FlatnessSides.Defect;

            if (x && !y)
                return FlatnessSides.Top;
            
            if (!x && y)            
                return FlatnessSides.Bottom;
                     
                return FlatnessSides.Skewness;
        }

        /// <summary>
        /// ретурн true = верх или низ - плоский
        /// </summary>
        private static bool GetWallFlatState(List<PairLftRght> data, TopBottom topBottom)
        {
            // Starts true, so a side with no points at all counts as level.
            var isPlnFromBim360 = true;


            var zRef = double.NegativeInfinity;
            for (int j = 0; j < data.Count; j++)
            {
                var cntPlane = GetCnt(data[j], topBottom);
                for (int i = 0; i < cntPlane ; i++)
                {
                    var z = GetZ(data[j], topBottom, i);
                    // Rounding to 7 decimals lets tiny float noise pass. For example, 3.00000001
                    // and 3.00000004 both become 3.
                    z = System.Math.Round(z, 7);

                    // zRef restarts at each entry's first Z, so each entry is checked on its own.
                    // Two walls that are each level at different heights still count as level.
                    if (i == 0)
                    {
                        zRef = z;
                        continue;
                    }
                    if(zRef != z)
                    {
                        isPlnFromBim360 = false;
                        // break leaves only the inner loop, but once the flag is false nothing
                        // sets it back to true.
                        break;
                    }
                }
            }
            return isPlnFromBim360;
        }


        private static int GetCnt (PairLftRght data, TopBottom topBottom)
        {
            if (topBottom == TopBottom.Top)
                return data.lftTop.Count;
            
            return data.lftBot.Count;
        }

        private static double GetZ(PairLftRght data, TopBottom topBottom, int i)
        {
            double z;
            if (topBottom == TopBottom.Top)
            {
                z = data.lftTop[i].Z;
            }
            else
            {
                z = data.lftBot[i].Z;
            }

            return z;
        }
    }
}
