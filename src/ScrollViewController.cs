using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of rows, one per item. Item i is shown by a copy of prefabUnit under rectTrScrollLayer at
/// display position order[i], unit_height apart; rectTrScrollLayer.anchoredPosition.y is the
/// scroll offset.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
    public RectTransform rectTrScrollLayer;
    public GameObject prefabUnit;

    MonoBehaviour unit_controller;
    int unit_height;
    int[] item_order = new int[0];
    int selected_main_idx = -1;
    List<ScrollViewUnit> units = new List<ScrollViewUnit>();

    public int SelectedMainIdx
    {
        set
        {
            selected_main_idx = value;
            for (int i = 0; i < units.Count; i++)
                units[i].Selected(i == selected_main_idx);
        }
    }

    // The item count is taken from order.Length, as in SetItemOrder.
    public void Init(MonoBehaviour controller, int unitHeight, int itemCount, int[] order)
    {
        unit_controller = controller;
        unit_height = unitHeight;
        SetItemOrder(order);
    }

    public void SetItemOrder(int[] order)
    {
        item_order = order;

        while (units.Count < order.Length)
        {
            GameObject unit_object = Instantiate(prefabUnit, rectTrScrollLayer);
            units.Add(unit_object.GetComponent<ScrollViewUnit>());
        }
        while (units.Count > order.Length)
        {
            Destroy(units[units.Count - 1].gameObject);
            units.RemoveAt(units.Count - 1);
        }
        rectTrScrollLayer.sizeDelta = new Vector2(rectTrScrollLayer.sizeDelta.x, order.Length * unit_height);

        UpdateScrollView();
    }

    public void UpdateScrollView()
    {
        for (int i = 0; i < units.Count; i++)
        {
            units[i].unit_controller = unit_controller;
            units[i].main_idx = i;
            ((RectTransform)units[i].transform).anchoredPosition = new Vector2(0, -item_order[i] * unit_height);
            units[i].UpdateUnit(i);
            units[i].Selected(i == selected_main_idx);
        }
    }

    // Every item has its row, so a scroll only refreshes them.
    public void ScrollViewDidScroll()
    {
        UpdateScrollView();
    }

    // Scrolls the row of the item to the top.
    public void SetContentOffset(int main_idx)
    {
        rectTrScrollLayer.anchoredPosition = new Vector2(rectTrScrollLayer.anchoredPosition.x, item_order[main_idx] * unit_height);
    }
}
