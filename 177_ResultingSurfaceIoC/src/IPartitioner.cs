using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IPartitioner
{
    int GetCount();

    /// <summary>
    /// GetCount is separate from Partition, which splits items into sub-lists.
    /// </summary>
    IList<IList<T>> Partition<T>(IList<T> items);
}
