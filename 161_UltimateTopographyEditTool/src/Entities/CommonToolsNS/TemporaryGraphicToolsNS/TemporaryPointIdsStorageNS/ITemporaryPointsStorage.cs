/*
 * A collection of TemporaryGraphicTopoPoint objects with its own Init. Points are added and
 * removed one at a time, removed all at once, refreshed with UpdateAll and read back as a list. A
 * temporary mode flag, a removal call for temporary points and a single visibility flag cover the
 * whole collection.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS
{
    internal interface ITemporaryPointsStorage
    {
        void Init();

        void Add(TemporaryGraphicTopoPoint point);

        void Remove(TemporaryGraphicTopoPoint point);

        void RemoveAll();

        void UpdateAll();

        IList<TemporaryGraphicTopoPoint> GetTemporaryPoints();

        void SetTemporaryMode(bool value);

        void RemoveTemporaryPoints();

        void SetVisibility(bool isVisible);
    }
}
