/*
 * Implements a doubly linked ring in which the last node points back to Head, so Head.Prev is
 * always the tail. Head and Count are the only list state, and Nodes and Contains walk exactly
 * Count steps from Head rather than looking for a null end. Callers keep the returned RingNode
 * handles and pass them back to InsertAfter and Remove, which relink the neighbours in constant
 * time.
 */
using System.Collections.Generic;

namespace DisperseElementsNew.Common.Geometry.PointsPlacement.CirclePacking
{
    public sealed class CircularLinkedList<T>
        {
            public RingNode<T> Head { get; private set; }
            public int Count { get; private set; }

            public IEnumerable<RingNode<T>> Nodes()
            {
                if (Head == null) yield break;
                var current = Head;
                for (int i = 0; i < Count; ++i)
                {
                    yield return current;
                    current = current.Next;
                }
            }

            /// <summary>
            /// Appends just before Head, so the new node becomes the tail. Example: with one
            /// self-linked node A, adding B gives A.Next = B, B.Next = A and A.Prev = B.
            /// </summary>
            public RingNode<T> AddLast(T value)
            {
                var node = new RingNode<T>(value);
                if (Head == null)
                {
                    Head = node;
                }
                else
                {
                    var tail = Head.Prev;
                    tail.Next = node;
                    node.Prev = tail;
                    node.Next = Head;
                    Head.Prev = node;
                }
                Count++;
                return node;
            }

            /// <summary>
            /// The after node must belong to this list; this is not checked, and Count grows either
            /// way.
            /// </summary>
            public RingNode<T> InsertAfter(RingNode<T> after, T value)
            {
                var node = new RingNode<T>(value);
                var next = after.Next;
                after.Next = node;
                node.Prev = after;
                node.Next = next;
                next.Prev = node;
                Count++;
                return node;
            }

            /// <summary>
            /// Unlinks the node by joining its neighbours and moves Head forward if Head itself is
            /// removed; with a single element the list is simply emptied.
            /// </summary>
            public void Remove(RingNode<T> node)
            {
                if (Count == 0) return;
                if (Count == 1) { Head = null; Count = 0; }
                else
                {
                    node.Prev.Next = node.Next;
                    node.Next.Prev = node.Prev;
                    if (Head == node) Head = node.Next;
                    Count--;
                }
            }

            public bool Contains(RingNode<T> node)
            {
                if (Head == null) return false;
                var current = Head;
                for (int i = 0; i < Count; ++i)
                {
                    if (current == node) return true;
                    current = current.Next;
                }
                return false;
            }
        }

        public sealed class RingNode<T>
        {
            public T Value;
            public RingNode<T> Prev;
            public RingNode<T> Next;

            /// <summary>
            /// A new node links to itself, so a one-element ring needs no extra linking.
            /// </summary>
            public RingNode(T value)
            {
                Value = value;
                Prev = Next = this;
            }
        }
}
