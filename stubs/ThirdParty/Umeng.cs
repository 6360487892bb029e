// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): the PC build sends nothing.
namespace Umeng
{
    public static class Analytics
    {
        /// <summary>
        /// Does nothing, unlike Umeng, which starts analytics.
        /// </summary>
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
        }
    }

    public static class GA
    {
        public static void StartLevel(string level)
        {
        }
    }
}
