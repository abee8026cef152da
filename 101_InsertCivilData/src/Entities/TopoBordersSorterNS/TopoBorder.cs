/*
 * Holds one border chain together with its nesting depth and a sign derived from that depth.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.TopoBordersSorterNS
{
    class TopoBorder
    {
        public TopoBorder(IList<Line> set, int levelOfNesting)
        {
            NestingLevel = levelOfNesting;
            Borders = set;
            // Even depths are Negative and odd ones are Positive, for example depth 0 gives
            // Negative and depth 1 gives Positive.
            Status = levelOfNesting % 2 == 0 ? TopoBorderStatus.Negative : TopoBorderStatus.Positive;
        }

        public int NestingLevel { get;  }
        public IList<Line> Borders { get;  }
        public  TopoBorderStatus Status{ get; }
    }
}
