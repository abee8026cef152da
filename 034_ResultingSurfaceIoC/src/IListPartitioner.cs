namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;

/// <summary>
/// GetCount gives the number of chunks that SplitIntoChunks aims to produce.
/// </summary>
internal interface IListPartitioner
{
  int GetCount();
  IList<IList<T>> SplitIntoChunks<T>(IList<T> items);
}
