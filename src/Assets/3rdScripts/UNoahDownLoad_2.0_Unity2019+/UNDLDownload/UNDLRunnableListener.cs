/// <summary>
/// Lets a download runnable report back to its owner with an integer tag.
/// </summary>
public interface UNDLRunnableListener
{

    void downloadRtn(int tag, UNDLRunnable runnable);
}
