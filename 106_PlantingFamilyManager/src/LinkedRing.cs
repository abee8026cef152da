namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;

/// <summary>
/// Кольцевой двусвязный список
/// </summary>
/// <typeparam name="T">Тип значения узла</typeparam>
internal sealed class LinkedRing<T>
{
    /// <summary>
    /// Головной узел
    /// </summary>
    private LinkedNode<T> _head;

    /// <summary>
    /// Количество узлов
    /// </summary>
    private int _count;

    /// <summary>
    /// Возвращает головной узел
    /// </summary>
    public LinkedNode<T> Head()
    {
        return _head;
    }

    /// <summary>
    /// Возвращает количество узлов
    /// </summary>
    public int Count()
    {
        return _count;
    }

    /// <summary>
    /// Перебирает узлы начиная с головного
    /// </summary>
    public IEnumerable<LinkedNode<T>> Enumerate()
    {
        // A single node links to itself only once Add has set its links; an empty ring yields
        // nothing.
        if (Head() == null) yield break;
        var node = Head();
        // Walks Previous links up to Count nodes, so a damaged ring cannot loop forever.
        for (int i = 0; i < Count(); i++)
        {
            yield return node;
            node = node.Previous;
        }
    }

    /// <summary>
    /// Добавляет значение в список
    /// </summary>
    /// <param name="value">Значение</param>
    /// <returns>Созданный узел</returns>
    public LinkedNode<T> Add(T value)
    {
        var node = new LinkedNode<T>(value);
        if (Head() == null)
        {
            _head = node;
        }
        else
        {
            // The new node goes between the head and head.Next, so the head stays the same.
            var next = Head().Next;
            next.Previous = node;
            node.Next = next;
            node.Previous = Head();
            Head().Next = node;
        }
        _count++;
        return node;
    }

    /// <summary>
    /// Вставляет значение рядом с указанным узлом
    /// </summary>
    /// <param name="node">Узел</param>
    /// <param name="value">Значение</param>
    /// <returns>Созданный узел</returns>
    public LinkedNode<T> InsertAfter(LinkedNode<T> node, T value)
    {
        // Despite the name, the new node is linked on the node's Previous side, which is the next
        // node in Enumerate order.
        var newNode = new LinkedNode<T>(value);
        var previous = node.Previous;
        node.Previous = newNode;
        newNode.Next = node;
        newNode.Previous = previous;
        previous.Next = newNode;
        _count++;
        return newNode;
    }

    /// <summary>
    /// Удаляет узел из списка
    /// </summary>
    /// <param name="node">Узел</param>
    public void Remove(LinkedNode<T> node)
    {
        if (Count() == 0) return;
        // The last node is dropped by clearing the head, without touching its links.
        if (Count() == 1)
        {
            _head = null;
            _count = 0;
            return;
        }
        node.Next.Previous = node.Previous;
        node.Previous.Next = node.Next;
        if (ReferenceEquals(Head(), node))
        {
            // When the head is removed, its Previous becomes the head, which is the next node in
            // Enumerate order.
            _head = node.Previous;
        }
        _count--;
    }

    /// <summary>
    /// Проверяет, входит ли узел в список
    /// </summary>
    /// <param name="node">Узел</param>
    public bool Contains(LinkedNode<T> node)
    {
        if (Head() == null) return false;
        var current = Head();
        for (int i = 0; i < Count(); i++)
        {
            if (ReferenceEquals(current, node)) return true;
            current = current.Previous;
        }
        return false;
    }
}
