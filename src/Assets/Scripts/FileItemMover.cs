/*
 * Shows a long list with a fixed set of recycled child rows. Each row is 120 units tall, and the
 * content height is 120 times the adapter's count. Each child's position is its data index,
 * consecutive in sibling order. On scroll, one child moves from one end to the other and takes the
 * next free position.
 */
using UnityEngine;

public class FileItemMover : MonoBehaviour
{
    public RectTransform mAdapterTrans;
    private int mCount = -1;

    void Awake() {
        foreach (Transform trans in mAdapterTrans) {
            var item = trans.GetComponent<ListItem>();
            item.SetPosition(trans.GetSiblingIndex());
        }
    }

    public void Refresh(ListAdapter parent, bool isDownLoad) {
        int count = parent.getCount();
        var items = mAdapterTrans.GetComponentsInChildren<ListItem>();
        if (mCount != count) {
            RectTransform rectTran = transform as RectTransform;
            rectTran.sizeDelta = new Vector2(0, 120 * count);

            // If the list shrank past the rows shown, all rows shift back. For example, 10 items
            // and 6 rows clamp the first position to 4.
            int pos = items[0].GetPosition();
            if (pos > count - mAdapterTrans.childCount) {
                pos = count - mAdapterTrans.childCount;
                if (pos < 0) {
                    pos = 0;
                }

                foreach (var item in items) {
                    item.SetPosition(pos + item.transform.GetSiblingIndex());
                }
            }
        }
        mCount = count;
        foreach (var item in items) {
            item.Refresh(parent, isDownLoad);
        }
    }

    public void OnScrollRectChange(Vector2 v) {
        int row = (int)transform.localPosition.y / 120;
        var adapterPos = mAdapterTrans.localPosition;
        adapterPos.y = -row * 120;
        mAdapterTrans.localPosition = adapterPos;
        int pos = mAdapterTrans.GetChild(0).GetComponent<ListItem>().GetPosition();
        // One row is recycled per call. For example, rows at 4..9 scrolled one row down become
        // 5..10, with the old first child moved to the end.
        if (pos != row) {
            if (pos > row) {
                var item = mAdapterTrans.GetChild(mAdapterTrans.childCount - 1).GetComponent<ListItem>();
                item.transform.SetSiblingIndex(0);
                item.SetPosition(pos - 1);
            }
            else {
                var item = mAdapterTrans.GetChild(0).GetComponent<ListItem>();
                item.transform.SetSiblingIndex(mAdapterTrans.childCount - 1);
                item.SetPosition(pos + mAdapterTrans.childCount);
            }
        }
    }
}
