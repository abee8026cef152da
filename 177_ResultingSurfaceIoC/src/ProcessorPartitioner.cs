/*
 * Splits a list into as many consecutive slices as there are logical processor threads, reading
 * the thread count once and caching it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ProcessorPartitioner : IPartitioner
{
    private int? _logicalThreadsCount;

    public int GetCount()
    {
        if ( !_logicalThreadsCount.HasValue )
        {
            _logicalThreadsCount = CountLogicalThreadsInternal();
        }

        return _logicalThreadsCount.Value;
    }

    private int CountLogicalThreadsInternal()
    {
        try
        {
            ManagementObjectSearcher win32Proc = new ManagementObjectSearcher("Select * from Win32_Processor");
            // ThreadCount is summed over every processor WMI reports; any exception falls back to
            // Environment.ProcessorCount.
            return win32Proc.Get().Cast<ManagementBaseObject>().Sum(mo => int.Parse(mo["ThreadCount"].ToString()));
        }
        catch
        {
            return System.Environment.ProcessorCount;
        }
    }
    
    public IList<IList<T>> Partition<T>(IList<T> collection)
    {
        List<T> fullCollection = collection.ToList();
        int threads = GetCount();
        int delta = collection.Count / threads + 1;
        int countLeftItems = collection.Count % threads;
        List<IList<T>> result = new List<IList<T>>();
        int skippedRows = 0;
        for ( int i = 0; i < threads; i++ )
        {
            // The first Count % threads slices take one extra item: 10 items on 4 threads give
            // delta 3 and sizes 3, 3, 2, 2, while 2 items give sizes 1, 1, 0, 0, so slices can be
            // empty.
            int elementCount = i < countLeftItems ? delta : delta - 1;
            result.Add(fullCollection.GetRange(skippedRows, elementCount));
            skippedRows += elementCount;
        }

        return result;
    }
}
