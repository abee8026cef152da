/*
 * Holds selector slots that map ListNode<WeightedItem> entries to double weights, including one
 * over a node paired with two doubles. WeightState ties a node, its CircularList and a weight
 * together.
 */
using System;

internal static class WeightCalculator
{
    [Serializable]
    private sealed class WeightSelectors
    {
        public static Func<ListNode<WeightedItem>, double> weightSelectorA;
        public static Func<ListNode<WeightedItem>, double> weightSelectorB;
        public static Func<(ListNode<WeightedItem>, (double, double)), double> tupleWeightSelector;
        public static readonly WeightSelectors instance = new WeightSelectors();
    }

    private sealed class WeightState
    {
        public ListNode<WeightedItem> node;
        public CircularList<WeightedItem> list;
        public double weight;
    }
}
