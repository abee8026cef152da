using System.Collections.Generic;

internal interface IPartitioner
{
    int GetCount();

    /// <summary>
    /// GetCount is separate from Partition, which splits items into sub-lists.
    /// </summary>
    IList<IList<T>> Partition<T>(IList<T> items);
}
