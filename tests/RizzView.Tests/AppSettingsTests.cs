/*
 * Loads settings from a path whose folder does not exist yet and expects defaults: zh-CN and an
 * empty cache. It then saves a cache entry to that path and expects its local path, size and
 * ManagedByApp flag to load back unchanged.
 */
using System;
using System.IO;
using Xunit;

namespace WallpaperApp.Tests
{
    public class AppSettingsTests
    {
        [Fact]
        public void MissingFileGivesDefaultsAndSavedCacheComesBack()
        {
            // A fresh GUID folder keeps runs from seeing earlier files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "settings.json");

            var settings = AppSettings.Load(path);
            Assert.Equal("zh-CN", settings.Language);
            Assert.Empty(settings.VideoCache);

            settings.VideoCache["file:///videos/1.mp4"] = new VideoCacheItem { LocalPath = "/cache/1.mp4", FileSizeBytes = 42, ManagedByApp = false };
            settings.Save(path);

            var loaded = AppSettings.Load(path);
            Assert.Equal("/cache/1.mp4", loaded.VideoCache["file:///videos/1.mp4"].LocalPath);
            Assert.Equal(42, loaded.VideoCache["file:///videos/1.mp4"].FileSizeBytes);
            Assert.False(loaded.VideoCache["file:///videos/1.mp4"].ManagedByApp);
        }
    }
}
