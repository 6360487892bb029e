/// <summary>
/// Receives download events for each file, keyed by file name: start, progress, then success,
/// failure with an error text, or cancel.
/// </summary>
public interface UNDLToolCallbackListener
{
    void downloadSuccessRtn(string fileName);
    void downloadFailRtn(string fileName, string error);
    void downloadCancelRtn(string fileName);
    void downloadProgressRtn(string fileName, float progress);
    void downloadStartRtn(string fileName);
    void downloadallSuccess(string fileName);
}
