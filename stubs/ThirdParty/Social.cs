// Stand-in for the Umeng share SDK (Social.DirectShare): sharing is not available on this build.
public static class Social
{
    public delegate void ShareDelegate(SHARE_MEDIA platform, int stCode, string errorMsg);

    public static void DirectShare(SHARE_MEDIA platform, string text, string imagePath, ShareDelegate callback)
    {
        if (callback != null)
        {
            // Always fails here; Umeng's really shares.
            callback(platform, 400, "sharing is not available");
        }
    }
}
