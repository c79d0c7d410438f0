/*
 * Shows a scrollable list of Selectable items in a fixed set of slot transforms. selectorIndex is
 * the highlighted slot and slotOffset is how many items are scrolled past, so the selection is the
 * item at selectorIndex + slotOffset. Items outside the visible window are hidden. Mouse wheel
 * input moves the selector one step per whole unit and scrolls the window when the selector is at
 * the first or last slot. Setup must supply the list before Update runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectableList : MonoBehaviour
{
    public Selectable GetSelected()
    {
        return selected;
    }

    public void AddSelectable(Selectable newSelectable)
    {
        selectables.Add(newSelectable);
        UpdateSelectablePosition(selectables.Count - 1);
        // The first item added to an empty list becomes the selection.
        if (selectables.Count == 1) selected = selectables[0];
    }

    public void AddSelectableAtSelectorIndex(Selectable newSelectable)
    {
        // Inserts at the selected position, pushing the previous selection down one, and selects
        // the new item.
        selectables.Insert(selectorIndex + slotOffset, newSelectable);

        selected = selectables[selectorIndex + slotOffset];

        UpdateSelectablePositions();
    }

    public void RemoveSelectable(Selectable selectable)
    {
        selectables.Remove(selectable);
        // When removal leaves the index past the end, the window scrolls back one if it can;
        // otherwise the selector moves up a slot.
        if (selectables.Count > 0 && selectorIndex + slotOffset >= selectables.Count)
        {
            if (slotOffset > 0)
            {
                slotOffset--;
            }
            else if (selectorIndex > 0)
            {
                selectorIndex--;
                selector.transform.position = slots[selectorIndex].position;
            }
        }
        UpdateSelectablePositions();
        selected = selectables.Count > 0 ? selectables[selectorIndex + slotOffset] : null;
    }

    public void Setup(List<Selectable> selectables)
    {
        this.selectables = selectables;

        if (selectables.Count > 0)
            selected = selectables[0];
        ResetList();
    }

    public void ResetList()
    {
        selectorIndex = 0;
        slotOffset = 0;
        selector.transform.position = slots[selectorIndex].position;

        UpdateSelectablePositions();
    }

    private void UpdateSelectablePositions()
    {
        for (int i = 0; i < selectables.Count; i++)
        {
            UpdateSelectablePosition(i);
        }
    }

    private void UpdateSelectablePosition(int i)
    {
        if (IndexWithinBounds(i - slotOffset))
        {
            selectables[i].Show();
            selectables[i].SetUIPosition(slots[i - slotOffset]);
        }
        else
        {
            selectables[i].Hide();
        }
    }

    private void ChangeOffset(int direction)
    {
        // Stops at the top, or when the last item already sits in the last slot, e.g. 8 items in 5
        // slots allows offsets 0 to 3.
        if ((slotOffset <= 0 && direction < 0) || (slotOffset >= selectables.Count - slots.Count && direction > 0))
            return;

        slotOffset += direction;
        UpdateSelectablePositions();
        selected = selectables[selectorIndex + slotOffset];
    }

    private void MoveSelector(int direction)
    {
        // At the first or last usable slot the window scrolls instead of the selector; with no
        // more items than slots, nothing moves.
        if (IndexAtBounds(selectorIndex, direction))
        {
            if (selectables.Count <= slots.Count)
                return;

            ChangeOffset(direction);
        }
        else
        {
            selectorIndex += direction;
            selector.transform.position = slots[selectorIndex].position;

            selected = selectables[selectorIndex + slotOffset];
        }
    }

    private void Update()
    {
        // Scroll builds up in fractions: at rate 0.1, a total wheel delta of 10 makes one step.
        // The remainder keeps its sign and loses 1 per step.
        scrollRemainder += Input.mouseScrollDelta.y * scrollRate;
        while (Mathf.Abs(scrollRemainder) >= 1)
        {
            MoveSelector((int)Mathf.Sign(scrollRemainder));
            scrollRemainder = Mathf.Sign(scrollRemainder) * (Mathf.Abs(scrollRemainder) - 1);
        }
    }

    private bool IndexAtBounds(int index, int direction)
    {
        // The upper bound is the last filled slot, e.g. 3 items in 5 slots gives index 2.
        return (index <= 0 && direction < 0) || (index >= Mathf.Min(selectables.Count, slots.Count) - 1 && direction > 0);
    }

    private bool IndexWithinBounds(int index)
    {
        return index >= 0 && !(index > slots.Count - 1);
    }

    [SerializeField]
    private Transform selector;

    [SerializeField]
    private float scrollRate = .1f;

    private float scrollRemainder;

    [SerializeField]
    private List<Transform> slots = new List<Transform>();

    private List<Selectable> selectables;

    private Selectable selected;

    private int slotOffset;
    private int selectorIndex;
}
