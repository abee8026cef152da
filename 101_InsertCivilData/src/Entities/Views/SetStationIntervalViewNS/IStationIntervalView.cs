/*
 * Contract that shows a view for a RoadwayLinkElement under an owner window handle.
 */
using InsertCivilData.Entities.MainViewItemNS;
using System;

namespace InsertCivilData.Entities.Views.SetStationIntervalViewNS
{
    internal interface IStationIntervalView
    {
        void Show(RoadwayLinkElement linkElement, IntPtr ownerHandler);
    }
}
