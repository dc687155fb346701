using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// On Android the boot asks for the storage permission, then waits for the expansion file,
    /// which the downloader's stand-in never has.
    /// </summary>
    [Fact]
    public void OnAndroidTheBootAsksForStorageThenWaitsForTheExpansionFile()
    {
        using (TestRun run = new TestRun())
        {
            Engine.Platform = RuntimePlatform.Android;
            AndroidJavaObject.TestStoragePermission = false;
            run.Start();
            GameObject button = GameObject.Find("AuthoriseButton");
            Assert.True(button.activeSelf);
            Assert.StartsWith("We need access to external storage", GameObject.Find("Text").GetComponent<UnityEngine.UI.Text>().text);

            run.Send("AuthoriseButton");
            Assert.False(button.activeSelf);
            Assert.NotNull(GameObject.Find("DownloadingWheel"));
            Assert.Equal(Host.Scenes.k_boot, TestRun.Scene);
        }
    }
}
