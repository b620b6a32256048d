/*
 * Wraps a private List<T> and fires its events only after the change is made, passing the affected
 * item. Clear goes through RemoveAt, so each cleared item raises its own ItemRemoved. Enumeration
 * hands out the inner list's enumerator, so changing the list while enumerating it throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that raises ItemAdded and ItemRemoved for every item added or removed, so a view can
/// mirror it.
/// </summary>
public class ObservableList<T> : IEnumerable<T>
{
    /// <summary>
    /// Carries the one item that an add or remove event is about.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        public readonly T item;

        public ItemEventArgs(T item)
        {
            this.item = item;
        }
    }

    /// <summary>
    /// Never handed out, so every change passes through the methods that raise events.
    /// </summary>
    private readonly List<T> _items;

    public event EventHandler<ItemEventArgs> ItemAdded;
    public event EventHandler<ItemEventArgs> ItemRemoved;

    /// <summary>
    /// Copies the given items into a new inner list without raising any events.
    /// </summary>
    public ObservableList(IEnumerable<T> items)
    {
        _items = new List<T>(items);
    }

    public int Count => _items.Count;

    public void Add(T item)
    {
        _items.Add(item);
        ItemAdded?.Invoke(this, new ItemEventArgs(item));
    }

    public bool Remove(T item)
    {
        // List.Remove takes out the first equal item; when none is found the method returns false
        // and raises no event.
        if (!_items.Remove(item))
        {
            return false;
        }

        ItemRemoved?.Invoke(this, new ItemEventArgs(item));
        return true;
    }

    public void RemoveAt(int index)
    {
        // Read before removal so the event can carry the item; an out-of-range index throws before
        // anything changes.
        T item = _items[index];
        _items.RemoveAt(index);
        ItemRemoved?.Invoke(this, new ItemEventArgs(item));
    }

    public void Clear()
    {
        // Removing from the end keeps each removal cheap and raises ItemRemoved from the last item
        // to the first.
        while (_items.Count > 0)
        {
            RemoveAt(_items.Count - 1);
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
