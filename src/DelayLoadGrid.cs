/*
 * Keeps a window of visibleCount rows over a list of item descriptions: each scroll creates rows
 * for items entering the window through their callbacks and tells items leaving it to hide. The
 * shown set records which items have a row, so repeated scrolls act only on changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list that creates rows only while they are in view: visibleCount rows from the first shown index.
/// </summary>
public class DelayLoadGrid : MonoBehaviour
{
    public class GridItem
    {
        public string Name;
        public Action<GameObject> OnShow;
        public Func<GameObject, GameObject> OnCreateInstance;
        public Action OnHide;
    }

    public GameObject itemPrefab;
    public int visibleCount = 10;
    List<GridItem> items = new List<GridItem>();
    readonly HashSet<GridItem> shown = new HashSet<GridItem>();

    public void InitializeItems(List<GridItem> newItems)
    {
        // Rows of the old list are hidden before it is replaced, because ScrollTo only looks at
        // the new list.
        foreach (GridItem item in shown)
        {
            item.OnHide();
        }
        shown.Clear();
        items = newItems;
        ScrollTo(0);
    }

    public void ScrollTo(int firstIndex)
    {
        // With 25 items and visibleCount 10, ScrollTo(20) is clamped to 15 and shows items 15 to
        // 24; with fewer items than visibleCount the start is always 0.
        firstIndex = Mathf.Clamp(firstIndex, 0, Mathf.Max(0, items.Count - visibleCount));
        for (int i = 0; i < items.Count; i++)
        {
            GridItem item = items[i];
            bool visible = i >= firstIndex && i < firstIndex + visibleCount;
            // HashSet.Add is false for an item already shown, so a row already on screen is not
            // created again.
            if (visible && shown.Add(item))
            {
                GameObject row = item.OnCreateInstance(itemPrefab);
                row.name = item.Name;
                row.transform.SetParent(transform, false);
                item.OnShow(row);
            }
            else if (!visible && shown.Remove(item))
            {
                item.OnHide();
            }
        }
    }
}
