/*
 * Checks the saved-device data file through CCGlobal's static helpers, and the string resources
 * through StringRes. Each test runs inside an App scope created with card and start set to false,
 * which ends when the using block is disposed. The device test adds, edits, looks up and deletes
 * records in turn, so each step sees the file that the previous step left.
 */
using System.IO;
using Xunit;

public class ModelTests
{
    [Fact]
    public void SavedDevicesAreFoundChangedAndDeletedInTheDataFile()
    {
        using (new App(card: false, start: false))
        {
            CCGlobal.addDevices(new X1Device("X1-A", "pwd-a", "V1"));
            CCGlobal.addDevices(new X1Device("X1-B", "pwd-b", "V1"));
            // The UID is set by SSID first, so that the next line can find the same record by its
            // new UID.
            CCGlobal.modifyDevValueInFileBySSID("X1-B", CCGlobal.XTAG_UID, "UID-B");
            CCGlobal.modifyDevValueInFileByUID("UID-B", CCGlobal.XTAG_SSIDPWD, "pwd-b2");

            X1Device b = CCGlobal.getDeviceFromFileBySSID("X1-B");
            Assert.Equal("UID-B", b.getUid());
            Assert.Equal("pwd-b2", b.getSsidpwd());
            Assert.Null(CCGlobal.getDeviceFromFileBySSID("X1-C"));
            // only the [SerializeField] fields (uid, ssid, ssidpwd) are kept in the file
            string json = File.ReadAllText(CCGlobal.DATA_FILE_PATH);
            Assert.Contains("\"uid\":\"UID-B\"", json);
            Assert.DoesNotContain("firmware_version", json);

            // Deleting by UID must leave only X1-A, which shows that the other record survives the
            // delete.
            CCGlobal.deleteDevInfoInFileByUID("UID-B");
            Assert.Null(CCGlobal.getDeviceFromFileBySSID("X1-B"));
            Assert.Equal(new[] { "X1-A" }, CCGlobal.getDevicesSSIDsFromFile().ToArray());
        }
    }

    [Fact]
    public void StringResourcesResolveStringsArraysAndReferences()
    {
        using (new App(card: false, start: false))
        {
            StringRes.Init();
            Assert.Equal("Connect camera", StringRes.GetStringByName("wifi_connect"));
            Assert.Equal(new[] { "Video", "Photo", "Image", "General" }, StringRes.GetArrayByName("setting_group_names").ToArray());
            Assert.Equal("Off", StringRes.GetArrayByName("capture_timings")[0]);
            Assert.Equal("Time-lapse interval", StringRes.GetArrayByName("setting_group_0")[2]);
            Assert.Equal("3", StringRes.GetArrayByName("setting_group_tag_0")[3]);
            Assert.Equal(string.Empty, StringRes.GetStringByName("no_such_string"));
            Assert.Empty(StringRes.GetArrayByName("no_such_array"));
        }
    }
}
