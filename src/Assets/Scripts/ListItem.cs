/*
 * Base for recycled rows: stores the data position set by the mover and redraws itself from an
 * adapter.
 */
using UnityEngine;

public abstract class ListItem : MonoBehaviour
{
    protected int mPosition;
    
    public abstract void Refresh(ListAdapter adapter, bool isDownload);

    public virtual void SetPosition(int pos) {
        mPosition = pos;
    }

    public virtual int GetPosition() {
        return mPosition;
    }
}
