/*
 * Produces a short integer sequence from a seed for the checksum in ResourceStrings.
 * ProgressIterator yields doubling steps and, through a callback, adds to the seed variable
 * captured by SequenceIterator. SequenceIterator combines those steps in a Fibonacci-like
 * recurrence. ChunkIterator takes at most seven of its values and remixes their low bits.
 */
using System.Collections.Generic;


internal static class SequenceStates
{
    private delegate void ValueCallback<T>(T value);

    private static IEnumerable<int> SequenceIterator(int source)
    {
        int previous = 0;
        int current = 1;
        // The lambda writes to the parameter source, so each callback changes the value that
        // SequenceIterator decrements and stops on.
        foreach (int step in ProgressIterator(current, value => source += value))
        {
            yield return current;
            source--;
            if (source == 0)
            {
                yield break;
            }
            int last = current;
            // Because of operator precedence, this is (last + previous + source) ^ (1684181009 +
            // step).
            current = last + previous + source ^ 1684181009 + step;
            previous = last;
        }
    }

    private static IEnumerable<int> ProgressIterator(int seed, ValueCallback<int> callback)
    {
        int value = 1;
        // This runs on the first MoveNext, before any value is yielded. With seed 1 it adds
        // -1541368402 to the caller's source.
        callback(seed - 1541368403);
        while (true)
        {
            yield return value;
            value += value;
            // Steps go 1, 2, 4, 8, 16, 32, then 5, 10, 20 and onward. Doubling from 5 never
            // reaches 64, so this callback fires at most once.
            if (value == 64)
            {
                callback(value - 7);
                value = 5;
            }
        }
    }

    internal static IEnumerable<int> ChunkIterator(int seed2)
    {
        int remaining = 7;
        foreach (int item in SequenceIterator(seed2))
        {
            int value = item ^ seed2;
            // Values whose two low bits are clear are XORed with a constant. After that, values
            // whose four low bits are clear also mix in the remaining count.
            if ((value & 3) == 0)
            {
                value = value ^ -1542807519;
            }
            remaining--;
            if ((value & 15) == 0)
            {
                value = value ^ (546096276 ^ remaining);
            }
            yield return value;
            // Stops after the seventh value, or earlier if SequenceIterator ends because source
            // reaches zero.
            if (remaining == 0)
            {
                yield break;
            }
        }
    }
}
