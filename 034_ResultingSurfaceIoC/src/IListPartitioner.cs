using System.Collections.Generic;

/// <summary>
/// GetCount gives the number of chunks that SplitIntoChunks aims to produce.
/// </summary>
internal interface IListPartitioner
{
  int GetCount();
  IList<IList<T>> SplitIntoChunks<T>(IList<T> items);
}
