/*
 * Runs Program.Run on a freshly built scene with a single queued "screen" command. It checks that
 * the app starts on the connect screen in offline mode with no device, and that its media,
 * thumbnail, download and update folders exist.
 */
using System.Collections.Concurrent;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartShowsTheConnectScreenOfflineWithItsFoldersMade()
    {
        using (new App(start: false))
        {
            Scene.Build();
            var input = new BlockingCollection<string> { "screen" };
            // Completing the queue lets a consuming loop end after the one command instead of
            // blocking.
            input.CompleteAdding();
            var output = new StringWriter();
            Program.Run(input, output, false);

            Assert.Contains("Canvas/ConnectView/Connect/Text: Connect camera", output.ToString());
            Assert.True(Scene.Find("Canvas/ConnectView").activeInHierarchy);
            Assert.False(Scene.Find("Canvas/MainView").activeSelf);
            Assert.True(CCGlobal.isOffLineMode);
            Assert.Null(CCGlobal.device);
            foreach (string dir in new[] { CCGlobal.MEDIA_DIR, CCGlobal.THUMB_DIR, CCGlobal.DOWNLOAD_DIR, CCGlobal.UPDATE_DIR })
            {
                Assert.True(Directory.Exists(dir), dir);
            }
        }
    }
}
