/*
 * Tests the app's first-run path without a server and the image cache's eviction order. The first
 * two build a DeviceRun with no server argument, while the cache test uses SoftReferenceHashTable
 * directly.
 */
using System.Linq;
using com.fenrevio.android.objects;
using Xunit;

namespace Tablet.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheSettingsScreen()
        {
            var screens = new DeviceRun().Run("quit");
            Assert.Contains("[SettingsActivity]", screens[0]);
            Assert.Contains("EditText #txtEmail", screens[0]);
            Assert.Contains("EditText #txtKey", screens[0]);
            Assert.Contains("Button #btnSave", screens[0]);
        }

        [Fact]
        public void SaveWithoutTheControllerShowsLostConnection()
        {
            // No server is given here, so saving the settings must fail to reach the controller.
            var screens = new DeviceRun().Run("type txtEmail user@example.com", "type txtKey 1234", "click btnSave");
            Assert.Contains("[dialog] \"Lost Connection To Server\" [OK]", screens.Last());
        }

        [Fact]
        public void ImageCacheDropsTheLeastRecentlyUsedEntryPastItsCapacity()
        {
            var cache = new SoftReferenceHashTable<string, string>();
            // The 100 puts fill the cache, and reading url0 makes url1 the least recently used
            // entry. The 101st put therefore evicts url1 and keeps url0.
            for (int i = 0; i < 100; i++) cache.Put("url" + i, "image" + i);
            Assert.Equal("image0", cache.Get("url0"));
            cache.Put("url100", "image100");
            Assert.Equal("image0", cache.Get("url0"));
            Assert.Null(cache.Get("url1"));
            Assert.Equal("image100", cache.Get("url100"));
        }
    }
}
