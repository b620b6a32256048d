/*
 * Keeps one spawned prefab instance per item of type T under a parent, with a placeholder shown
 * while there are none. InitializeList rebuilds the entries and wraps the values in an
 * ObservableList whose add and remove events route to CreateEntry and RemoveEntry. Both keep
 * Entries and the placeholder in step and raise ItemAdded or ItemRemoved, and OverrideListItems
 * raises ItemChanged, for listeners to fill in or clean up the spawned objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public abstract class BaseListSpawnerWindow<T> : BaseBuildingWindow
{
    [SerializeField] private bool _showEmpty = true;
    [SerializeField] private GameObject _parent;
    [SerializeField] private GameObject _prefab;
    [SerializeField] private GameObject _noItems;

    public Dictionary<T, GameObject> Entries { get; set; } = new Dictionary<T, GameObject>();

    public ObservableList<T> ListItems { get; set; }

    public event EventHandler<(T, GameObject)> ItemAdded;
    public event EventHandler<(T, GameObject)> ItemChanged;
    public event EventHandler<(T, GameObject)> ItemRemoved;

    public void CallItemRemoved((T, GameObject) item) => ItemRemoved?.Invoke(this, item);

    public void CallItemAdded((T, GameObject) item) => ItemAdded?.Invoke(this, item);

    public void CallItemChanged((T, GameObject) item) => ItemChanged?.Invoke(this, item);

    public void InitializeList(List<T> startValues)
    {
        // Keys are copied to a list first because RemoveEntry removes from Entries, which would
        // invalidate a live enumeration of the dictionary.
        Entries.Keys.ToList().ForEach(RemoveEntry);

        startValues.ForEach(CreateEntry);
        if (_showEmpty)
        {
            _noItems.SetActive(Entries.Count == 0);
        }

        ListItems = new ObservableList<T>(startValues);
        ListItems.ItemAdded += (listItems, args) => CreateEntry(args.item);
        ListItems.ItemRemoved += (listItems, args) => RemoveEntry(args.item);


        // When the parent sits inside a ScrollRect, its height is reset to 0 while its width is
        // kept.
        if (_parent.GetComponentInParent<ScrollRect>() == null) return;
        var rect = _parent.GetComponent<RectTransform>().sizeDelta;
        var vector = new Vector2(rect.x, 0);
        _parent.GetComponent<RectTransform>().sizeDelta = vector;
    }

    /// <summary>
    /// Adds entries for unseen values and raises ItemChanged for known ones; entries absent from
    /// values are left in place.
    /// </summary>
    public void OverrideListItems(List<T> values)
    {
        foreach (var value in values)
        {
            if (!Entries.ContainsKey(value))
            {
                CreateEntry(value);
            }
            else
            {
                var entry = Entries[value];
                CallItemChanged((value, entry));
            }
        }
    }

    private void RemoveEntry(T item)
    {
        if (Entries.ContainsKey(item))
        {
            var entry = Entries[item];
            Entries.Remove(item);
            CallItemRemoved((item, entry));
            Object.Destroy(entry);
        }

        if (_showEmpty)
        {
            _noItems.SetActive(Entries.Count == 0);
        }
    }

    private void CreateEntry(T item)
    {
        // The new instance is made before any old entry for the same item is removed, so a
        // duplicate item replaces its instance and raises ItemRemoved, then ItemAdded.
        var newInfo = Object.Instantiate(_prefab, _parent.transform);
        if (Entries.ContainsKey(item))
        {
            RemoveEntry(item);
        }

        Entries.Add(item, newInfo);
        if (_showEmpty)
        {
            _noItems.SetActive(Entries.Count == 0);
        }

        CallItemAdded((item, newInfo));
    }

    public bool HasEventListeners()
    {
        // Only ItemAdded is checked.
        return ItemAdded != null;
    }
}
