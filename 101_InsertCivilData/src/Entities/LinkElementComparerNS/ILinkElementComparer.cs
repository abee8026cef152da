/*
 * Returns the element among the current link elements that matches the given link element.
 */
using System.Collections.Generic;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkElementComparerNS
{
    internal interface ILinkElementComparer
    {
        LinkElement Get(LinkElement linkElement, IList<LinkElement> currentLinkElements);
    }
}
