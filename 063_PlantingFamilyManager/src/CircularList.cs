/*
 * Keeps a circular doubly linked list of ListNode<T> with a stored count. The head is the first
 * node and head.Previous is the tail, so no separate tail field is kept. AddLast and InsertAfter
 * splice in new nodes and raise the count. Remove unlinks a node and moves head forward when the
 * head itself goes. Enumerate and Contains walk exactly count steps from head instead of looking
 * for an end marker, so count and the links must stay in step.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class CircularList<T>
{
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private ListNode<T> head;
    
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private int count;
    
    public CircularList() {
    }
    
    public ListNode<T> GetHead() {
        return head;
    }
    
    private void SetHead(ListNode<T> a) {
        head = a;
    }
    
    public int GetCount() {
        return count;
    }
    
    private void SetCount(int a) {
        count = a;
    }
    
    /// <summary>
    /// Yields each node once, starting at head and following Next. The loop is bounded by count
    /// because a ring has no null end.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ListNode<T>> Enumerate() {
        if ((this.GetHead() == null)) {
            yield break;
        }
        
        ListNode<T> node = this.GetHead();
        for (int index = 0; (index < this.GetCount()); index = (index + 1)) {
            yield return node;
            node = node.Next;
        }
    }
    
    /// <summary>
    /// Appends after the current tail. For example, with A as the only node (A.Previous == A.Next
    /// == A), adding B gives A.Next == B, B.Next == A, A.Previous == B and a count of 2.
    /// </summary>
    public ListNode<T> AddLast(T a) {
        ListNode<T> b = new ListNode<T>(a);
        // An empty list simply takes the new self-linked node as its head.
        if ((this.GetHead() == null)) {
            this.SetHead(b);
        } else {
            // In a ring the head's Previous is the tail.
            ListNode<T> c = this.GetHead().Previous;
            c.Next = b;
            b.Previous = c;
            b.Next = this.GetHead();
            this.GetHead().Previous = b;
        }
        
        int d = this.GetCount();
        this.SetCount((d + 1));
        ListNode<T> e = b;
        return e;
    }
    
    /// <summary>
    /// Splices the new node between a and a's old Next. a must already be in this list, since the
    /// count is raised for it. If a is the only node, d is a itself, so the new node becomes both
    /// its Next and its Previous.
    /// </summary>
    public ListNode<T> InsertAfter(ListNode<T> a, T b) {
        ListNode<T> c = new ListNode<T>(b);
        ListNode<T> d = a.Next;
        a.Next = c;
        c.Previous = a;
        c.Next = d;
        d.Previous = c;
        int e = this.GetCount();
        this.SetCount((e + 1));
        ListNode<T> f = c;
        return f;
    }
    
    /// <summary>
    /// Unlinks a node by joining its neighbors to each other. The removed node's own links are left
    /// as they were.
    /// </summary>
    public void Remove(ListNode<T> a) {
        if ((this.GetCount() == 0)) {
            return;
        }
        
        // With a single node, the ring is dropped by clearing head and count instead of relinking.
        if ((this.GetCount() == 1)) {
            this.SetHead(null);
            this.SetCount(0);
            return;
        }
        
        a.Previous.Next = a.Next;
        a.Next.Previous = a.Previous;
        // If the head is removed, its successor becomes head, so enumeration still starts from a
        // live node.
        if ((object.ReferenceEquals(this.GetHead(), a) == true)) {
            this.SetHead(a.Next);
        }
        
        int b = this.GetCount();
        this.SetCount((b - 1));
    }
    
    /// <summary>
    /// Tests membership by reference identity, walking at most count nodes from head. Value
    /// equality is never used.
    /// </summary>
    public bool Contains(ListNode<T> a) {
        if ((this.GetHead() == null)) {
            return false;
        }
        
        ListNode<T> b = this.GetHead();
        for (int c = 0; (c < this.GetCount()); c = (c + 1)) {
            if ((object.ReferenceEquals(b, a) == true)) {
                return true;
            }
            
            b = b.Next;
        }
        
        return false;
    }
}
