/*
 * Adjusts a list of figures, each a run of point indexes: Normalizer rebuilds figures of one type,
 * and Corrector pairs each figure with the one before it and trims both so that overlapping runs
 * meet at one shared index.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RentaVex
{
    class Driver
    {
        Points points;
        public List<Figure> figures;

        void Normalizer()
        {
            figures.ForEach(f =>
            {
                if (f.type == ResourceStringTable.GetString(34582))
                    f.ReBuild();
            });
        }

        void Corrector()
        {
            for (int i = 0; i < figures.Count; i++)
            {
                var fig = figures[i];
                Figure prev_figure;
                // For i = 0 the indexer throws, so the first figure is paired with the last, as in
                // a closed loop.
                try { prev_figure = figures[i - 1]; }
                catch { prev_figure = figures.Last(); }

                var first_index = prev_figure.indexes.IndexOf(fig.indexes[0]);
                var last_index = fig.indexes.IndexOf(prev_figure.indexes.Last());

                // Runs that already share exactly one end point need no trim.
                if (first_index == prev_figure.indexes.Count - 1 && last_index == 0)
                    continue;

                int stfig_point_index = 0;
                int edfig_point_index = 0;

                if (first_index >= 0 && first_index < prev_figure.indexes.Count - 1 && last_index > 0)
                {
                    // figures overlap: split the shared part in half
                    stfig_point_index = last_index / 2;
                    // Example: prev ends 7,8,9 and fig starts 7,8,9,10; last_index is 2, so both
                    // are cut at point 8.
                    edfig_point_index = prev_figure.indexes.IndexOf(fig.indexes[stfig_point_index]);
                    prev_figure.CutEnd(edfig_point_index);
                    fig.CutStart(stfig_point_index);
                }
            }
        }
    }
}
