/*
 * Lays out a prerequisite tree of UI items under a container and connects them with line objects.
 * ShowTree finds the one item without prerequisites and spawns it near the top centre.
 * DrawChildren and AddChildrenForMilestone then recurse depth-first, placing each child one row
 * lower and spreading siblings sideways, with spacing shrinking at each level. _spawnedItems maps
 * each item to its spawned object and is cleared on every draw; it lets a later parent of an item
 * with several prerequisites link to the existing object instead of spawning it again. Only the
 * first ShowTree scrolls the container to startPos, and Redraw repeats the last tree and spawn
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseTreeView<T> : MonoBehaviour where T : ITreeViewItem
{
    [SerializeField]
    private RectTransform parent;
    [SerializeField]
    private ScrollRect scroll;
    [SerializeField]
    private float _lineWidth = 5;
    [SerializeField]
    private int _startXOffset = 1500;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject linePrefab;
    [SerializeField]
    private int containerWidth = 4500;
    [SerializeField]
    private int containerHeight = 1000;
    [SerializeField]
    private float treeItemSize = 120f;
    [SerializeField]
    internal float firstItemsSpacingX = 600f;
    [SerializeField]
    private float spacingOffsetFactor = 2;
    [SerializeField]
    private float minSpacingX = 120;
    [SerializeField]
    private float spacingY = 30;
    [SerializeField]
    public Color achievedColor;

    /// <summary>
    /// Fractions of containerWidth and containerHeight that the first draw scrolls to; the default
    /// x of 0.5 targets the horizontal middle.
    /// </summary>
    [SerializeField]
    private Vector2 startPos = new Vector2(0.5f, 0f);
    private List<T> _allTreeItemsList;
    /// <summary>
    /// Called with each spawned object and its item so callers can fill in the prefab; it is kept
    /// across draws when ShowTree gets no new one.
    /// </summary>
    private Action<(GameObject, ITreeViewItem)> _spawnAction;
    /// <summary>
    /// Set after the first ShowTree, so later draws keep the current scroll position.
    /// </summary>
    private bool _initialized = false;

    public void Redraw()
    {
        _spawnedItems.Clear();
        if (_allTreeItemsList != null)
        {
            ShowTree(_allTreeItemsList, _spawnAction);
        }
    }
    public void ShowTree(List<T> treeItems, Action<(GameObject, ITreeViewItem)> spawnAction = null)
    {
        _spawnedItems.Clear();
        // A null argument keeps the previous spawn action, which is how Redraw reuses it.
        if (spawnAction != null)
        {
            _spawnAction = spawnAction;
        }
        // Unity defers Destroy to the end of the frame, so the old objects still exist while the
        // new ones are spawned.
        CleanupOldItems();
        _allTreeItemsList = treeItems;
        // Single throws unless exactly one item has null or empty prerequisites, so the tree must
        // have exactly one root.
        var first = treeItems.Single(x => x.GetPrerequisites() == null || !x.GetPrerequisites().Any());
        // Items with null prerequisites are left out because the child lookups call Contains on
        // each item's prerequisites.
        AddForTreeItem(first, treeItems.Where(x => x.GetPrerequisites() != null).ToList());
        
        _initialized = true;
    }

    private Dictionary<T, GameObject> _spawnedItems = new();

    private void AddForTreeItem(T rootItem, List<T> treeItems)
    {
        var childrenItems = treeItems.Where(x => x.GetPrerequisites().Contains(rootItem)).ToList();

        var obj = Instantiate(itemPrefab, parent);
        _spawnAction?.Invoke((obj, rootItem));
        if (!_spawnedItems.ContainsKey(rootItem)) _spawnedItems.Add(rootItem, obj);
        var objRectTransform = obj.GetComponent<RectTransform>();

        // The container is resized on every draw before its width is read, so the root's x follows
        // the container's current rect.
        parent.GetComponent<RectTransform>().sizeDelta = new Vector2(containerWidth, containerHeight);
        var width = this.parent.rect.width;
        // The root sits half an item right of the rect's centre and half an item plus 30 below the
        // top; with a 4500-wide rect and size 120 that is (2310, -90).
        var myPos = new Vector3(width / 2 + treeItemSize / 2, -treeItemSize / 2 - 30f, 0);
        objRectTransform.localPosition = myPos;

        DrawChildren(rootItem, childrenItems, treeItems, myPos, firstItemsSpacingX);


        if (!_initialized)
        {
            var scrollRect = scroll.GetComponent<RectTransform>().rect;
            var milestoneScrollRect = parent.GetComponentInParent<MilestoneScrollRect>();

            // With startPos (0.5, 0), containerWidth 4500, a 1000-wide scroll view and
            // InitialScale 1, the content moves to (-1750, 0), which puts the container's middle
            // in the middle of the view.
            parent.anchoredPosition = new Vector2(milestoneScrollRect.InitialScale * (startPos.x * -containerWidth + scrollRect.width / 2 ), milestoneScrollRect.InitialScale * (startPos.y * -containerHeight ));
        }
    }

    /// <summary>
    /// An item with more than one prerequisite is spawned under the first parent that reaches it;
    /// later parents only draw a line to it, so it is never drawn twice. Returns whether it was
    /// spawned here, so the caller draws its own line only to a spawned item.
    /// </summary>
    private bool AddChildrenForMilestone(T rootItem, List<T> treeItems, Vector3 myPos, float spacing)
    {
        // Only an item that is already spawned and has more than one prerequisite takes the
        // line-only path.
        if ((rootItem.GetPrerequisites().Count() > 1) && _spawnedItems.ContainsKey(rootItem))
        {
            // The cast requires every prerequisite to be a T.
            var prerequisites = rootItem.GetPrerequisites().Select(x => (T) x).ToList();
            var thisItem = _spawnedItems[rootItem];
            // The line starts at the second prerequisite's object. If that object is not spawned
            // yet, execution falls through and another object is spawned, while the dictionary
            // keeps the first one because keys are only added when missing.
            var compareToItem = prerequisites[1];
            if(_spawnedItems.TryGetValue(compareToItem, out var otherItem))
            {
                // The line colour follows whether the second prerequisite is achieved.
                DrawLinesBottom(compareToItem.Achieved, otherItem.transform.localPosition, thisItem.transform.localPosition);
                return false;
            }   
        }
        var childrenItems = treeItems.Where(x => x.GetPrerequisites().Contains(rootItem)).ToList();

        var obj = Instantiate(itemPrefab, parent);
        if (!_spawnedItems.ContainsKey(rootItem)) _spawnedItems.Add(rootItem, obj);
        _spawnAction?.Invoke((obj, rootItem));
        var objRectTransform = obj.GetComponent<RectTransform>();

        objRectTransform.localPosition = myPos;

        DrawChildren(rootItem, childrenItems, treeItems, myPos, spacing);
        return true;
    }

    private float halfSizeOfItem => treeItemSize / 2;

    /// <summary>
    /// Joins the second prerequisite at point1 to the existing item at point2 with one vertical and
    /// one horizontal line. The vertical runs at point1's x, plus half an item when point1 is not
    /// to the right. The horizontal runs from point2.x plus a full item to point1.x plus half an
    /// item.
    /// </summary>
    private void DrawLinesBottom(bool achieved, Vector3 point1, Vector3 point2)
    {
        if (point1.x > point2.x)
        {
            var line1From = point1.y - halfSizeOfItem;
            var line1To = point2.y - halfSizeOfItem;
            var line1X = point1.x;
            DrawVerticalLine(achieved, line1From, line1To, line1X);

            var line2From = point2.x + treeItemSize;
            var line2To = point1.x + halfSizeOfItem;
            var line2Y = point2.y;
            DrawHorizontalLine(achieved, line2From, line2To, line2Y);
        }
        else
        {
            var line1From = point1.y - halfSizeOfItem;
            var line1To = point2.y - halfSizeOfItem;
            var line1X = point1.x + halfSizeOfItem;
            DrawVerticalLine(achieved, line1From, line1To, line1X);

            var line2From = point2.x + treeItemSize;
            var line2To = point1.x + halfSizeOfItem;
            var line2Y = point1.y + halfSizeOfItem;
            DrawHorizontalLine(achieved, line2From, line2To, line2Y);
        }
    }

    /// <summary>
    /// Connects a parent at point1 to a child at point2. When the x values are within 0.1 of each
    /// other, a single vertical line is drawn. Otherwise a horizontal line runs along the parent's
    /// y towards the child's column, and a vertical line at the child's x reaches the child's y.
    /// </summary>
    private void DrawLinesTop(bool achieved, Vector3 point1, Vector3 point2)
    {
        if (Math.Abs(point1.x - point2.x) < 0.1)
        { 
            float line1From = point1.y - treeItemSize;
            float line1To = point2.y;
            float line1X = point1.x;
            DrawVerticalLine(achieved, line1From, line1To, line1X);
            return;
        }
        if (point1.x > point2.x)
        {
            var line1From = point2.x + halfSizeOfItem;
            var line1To = point1.x;
            var line1Y = point1.y;
            DrawHorizontalLine(achieved, line1From, line1To, line1Y);

            var line2From = point1.y - halfSizeOfItem;
            var line2To = point2.y;
            var line2X = point2.x;
            DrawVerticalLine(achieved, line2From, line2To, line2X);
        }
        else
        {
            var line1From = point1.x + treeItemSize;
            var line1To = point2.x + halfSizeOfItem;
            var line1Y = point1.y;
            DrawHorizontalLine(achieved, line1From, line1To, line1Y);

            var line2From = point1.y - halfSizeOfItem;
            var line2To = point2.y;
            var line2X = point2.x;
            DrawVerticalLine(achieved, line2From, line2To, line2X);
        }
    }

    private void DrawVerticalLine(bool achieved, float from, float to, float x)
    {
        // Ordering the ends keeps the height positive whichever way from and to are passed.
        var startY = from > to ? from : to;
        var endY = from < to ? from : to;
        var go1 = Instantiate(linePrefab, parent);
        go1.GetComponent<RectTransform>().sizeDelta = new Vector2(_lineWidth, Mathf.Abs(endY - startY));
        go1.GetComponent<RectTransform>().localPosition = new Vector3(x,
            (startY + endY) / 2 + treeItemSize / 2, 0);
        // Earlier siblings render first under a Unity UI parent, so lines sit behind the items.
        go1.transform.SetAsFirstSibling();
        // Unachieved lines keep the prefab's own colour.
        if (achieved)
        {
            go1.GetComponent<Image>().color = achievedColor;
        }
    }

    private void DrawHorizontalLine(bool achieved, float from, float to, float y)
    {
        var go1 =  Instantiate(linePrefab, parent);
        var width = Mathf.Abs(from - to);
        go1.GetComponent<RectTransform>().sizeDelta = new Vector2(width, _lineWidth);
        // The centre is shifted half an item left of the midpoint of the two ends.
        go1.GetComponent<RectTransform>().localPosition = new Vector3((from + to) / 2 - treeItemSize / 2, y, 0);
        go1.transform.SetAsFirstSibling();
        if (achieved)
        {
            go1.GetComponent<Image>().color = achievedColor;
        }
    }

    
    /// <summary>
    /// Each call divides the incoming spacing by spacingOffsetFactor, with minSpacingX as a floor.
    /// With the defaults, 600 becomes 300 for the root's children, 150 for the next row and 120
    /// below that.
    /// </summary>
    private void DrawChildren(T item, List<T> children, List<T> milestones, Vector3 from, float spacing)
    {
        if (!children.Any())
        {
            return;
        }
        
        spacing =  Math.Max(spacing / spacingOffsetFactor, minSpacingX);
        if (children.Count() == 1)
        {
            // A single child goes straight below, one row down, which is spacingY plus
            // treeItemSize: 150 with the defaults.
            var newPos = from + new Vector3(0, -spacingY - treeItemSize, 0);
            // The connecting line is drawn only if the child was spawned here; a linked item
            // already got its line in AddChildrenForMilestone.
            if (AddChildrenForMilestone(children.First(), milestones, newPos, spacing))
                DrawVerticalLine(children.First().IsPossibleToProgress(), from.y, newPos.y, newPos.x);
        } else if (children.Count() % 2 == 0)
        {
            // Even counts straddle the parent. Two children with spacing 300 and size 120 give
            // multiplier 0 and a first offset of -210, so the children sit at -210 and 210; four
            // children sit at -630, -210, 210 and 630.
            var multiplier = children.Count() / 2 - 1;
            var totalOffsetForFirstItem =  -spacing / 2 - treeItemSize / 2 + multiplier * -spacing + multiplier * -treeItemSize;
            for (int i = 0; i < children.Count(); i++)
            {
                var newPos = from + new Vector3(totalOffsetForFirstItem + i * spacing + i * treeItemSize, -spacingY - treeItemSize, 0);
                if (AddChildrenForMilestone(children[i], milestones, newPos, spacing))
                    DrawLinesTop(children[i].IsPossibleToProgress(), from, newPos);
            }
        }
        else
        {
            // Odd counts put the middle child under the parent; three children with spacing 300
            // and size 120 sit at -420, 0 and 420.
            var evenCount = children.Count() / 2;
            var totalOffsetForFirstItem = evenCount * -spacing + evenCount * -treeItemSize;
            for (int i = 0; i < children.Count(); i++)
            {
                var newPos = from + new Vector3(totalOffsetForFirstItem + i * spacing + i * treeItemSize, -spacingY - treeItemSize, 0);
                if (AddChildrenForMilestone(children[i], milestones, newPos, spacing))
                    DrawLinesTop(children[i].IsPossibleToProgress(), from, newPos);
            }
        }
    }

    /// <summary>
    /// Destroys every child of the container, items and lines alike.
    /// </summary>
    public void CleanupOldItems()
    {
        foreach (Transform child in parent.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
