/*
 * Base for lists drawn by a FileItemMover: subclasses supply the count, and redraws happen only
 * while active and enabled.
 */
using UnityEngine;

public abstract class ListAdapter : MonoBehaviour
{
    public FileItemMover mFileItemMover;
    public abstract int getCount();

    protected void refreshList(bool isDownload) {
        if (isActiveAndEnabled) {
            mFileItemMover.Refresh(this, isDownload);
        }
    }
}
