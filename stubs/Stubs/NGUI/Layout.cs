// NGUI replacement (not rebuilt): UIGrid and UITable place their children (localPosition); UIWrapContent recycles them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Leaves inactive children out of the layout. On by default here, since no inspector sets it.</summary>
    public bool hideInactive = true;
    /// <summary>Repositions in the next Update.</summary>
    public bool repositionNow;
    public OnReposition onReposition;

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    /// <summary>The children taking part in the layout, in sibling order.</summary>
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        return list;
    }

    internal static void SortStable(List<Transform> list, Comparison<Transform> compare)
    {
        var order = new List<Transform>(list);
        list.Sort((a, b) => { int c = compare(a, b); return c != 0 ? c : order.IndexOf(a).CompareTo(order.IndexOf(b)); });
    }

    /// <summary>Places the children in cells, row after row (or column after column), starting at the origin.</summary>
    public void Reposition()
    {
        repositionNow = false;
        int x = 0, y = 0;
        foreach (var t in GetChildList())
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (onReposition != null) onReposition();
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.Alphabetic;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    /// <summary>Repositions in the next LateUpdate.</summary>
    public bool repositionNow;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;

    void Start() { Reposition(); }

    void LateUpdate()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    /// <summary>The children taking part in the layout: by name, or by onCustomSort (when set) when the sorting is Custom.</summary>
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        if (sorting == Sorting.Alphabetic) UIGrid.SortStable(list, (a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) UIGrid.SortStable(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) UIGrid.SortStable(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom) UIGrid.SortStable(list, onCustomSort ?? ((a, b) => string.CompareOrdinal(a.name, b.name)));
        return list;
    }

    /// <summary>Places the children by the size of their widgets: left to right in rows of `columns`
    /// (one row when 0), rows going down (or up), each cell as wide as its column and as tall as its row,
    /// with the padding around every cell.</summary>
    public void Reposition()
    {
        repositionNow = false;
        var children = GetChildList();
        int cols = columns > 0 ? columns : Math.Max(1, children.Count);
        int rows = (children.Count + cols - 1) / cols;
        var mins = new Vector3[children.Count];
        var maxs = new Vector3[children.Count];
        var colWidth = new float[cols];
        var rowHeight = new float[Math.Max(1, rows)];
        for (int i = 0; i < children.Count; i++)
        {
            var t = children[i];
            NGUIMath.CalculateRelativeWidgetBounds(t, t, !hideInactive, out mins[i], out maxs[i]);
            mins[i] = Vector3.Scale(mins[i], t.localScale);
            maxs[i] = Vector3.Scale(maxs[i], t.localScale);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], maxs[i].x - mins[i].x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], maxs[i].y - mins[i].y);
        }
        float xOffset = 0f, yOffset = 0f;
        for (int i = 0; i < children.Count; i++)
        {
            var t = children[i];
            var pos = t.localPosition;
            pos.x = xOffset + padding.x - mins[i].x;
            pos.y = direction == Direction.Down ? -yOffset - padding.y - maxs[i].y : yOffset + padding.y - mins[i].y;
            t.localPosition = pos;
            xOffset += colWidth[i % cols] + padding.x * 2f;
            if ((i + 1) % cols == 0)
            {
                xOffset = 0f;
                yOffset += rowHeight[i / cols] + padding.y * 2f;
            }
        }
        if (onReposition != null) onReposition();
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    /// <summary>The range of real indices the items may take (position / itemSize, so negative going down);
    /// equal values mean no limit.</summary>
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;

    protected UIScrollView mScroll;
    protected UIPanel mPanel;
    protected bool mHorizontal;
    protected bool mFirstTime = true;
    protected List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mScroll != null) mPanel.onClipMove = OnMove;
        mFirstTime = false;
    }

    protected virtual void OnMove(UIPanel panel) { WrapContent(); }

    protected bool CacheScrollView()
    {
        mPanel = GetComponentInParent<UIPanel>();
        mScroll = mPanel == null ? null : mPanel.GetComponent<UIScrollView>();
        if (mScroll == null) return false;
        mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
        return true;
    }

    /// <summary>Collects the children in the order of their position along the scroll direction and lines
    /// them up one item size apart from the origin.</summary>
    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        mChildren.Clear();
        foreach (Transform t in transform) mChildren.Add(t);
        if (mHorizontal) UIGrid.SortStable(mChildren, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else UIGrid.SortStable(mChildren, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        ResetChildPositions();
    }

    protected virtual void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; i++)
        {
            var t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    /// <summary>Moves the children that fell more than half the chain behind the panel's view to its other
    /// end, and has them filled again for their new real index.</summary>
    public virtual void WrapContent()
    {
        if (mScroll == null || mChildren.Count == 0) return;
        Vector4 clip = mPanel.finalClipRegion;
        Vector3 center = transform.InverseTransformPoint(mPanel.transform.TransformPoint(new Vector3(clip.x, clip.y)));
        float extents = itemSize * mChildren.Count * 0.5f, ext2 = extents * 2f;
        for (int i = 0; i < mChildren.Count; i++)
        {
            var t = mChildren[i];
            var pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            float shift = distance < -extents ? ext2 : distance > extents ? -ext2 : 0f;
            if (shift != 0f)
            {
                if (mHorizontal) pos.x += shift; else pos.y += shift;
                int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                {
                    t.localPosition = pos;
                    UpdateItem(t, i);
                }
            }
            else if (mFirstTime) UpdateItem(t, i);
        }
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mScroll != null && mScroll.movement == UIScrollView.Movement.Vertical
            ? Mathf.RoundToInt(item.localPosition.y / itemSize)
            : Mathf.RoundToInt(item.localPosition.x / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}
