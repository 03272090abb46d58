/*
 * Drives the cache with the stub client's local library of three 100-byte videos. The test first
 * checks that a download copies the bytes and records size, thumbnail and ownership. It then
 * checks that a repeat request reuses the cached file after its source is gone. Last, with a
 * 250-byte cap, the least recently used managed video must be evicted while an unmanaged 500-byte
 * file stays.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PexelsDotNetSDK.Api;
using Xunit;

namespace WallpaperApp.Tests
{
    public class VideoCacheManagerTests
    {
        [Fact]
        public async Task DownloadsOnceReusesAndRemovesLeastRecentlyUsedManagedVideo()
        {
            // 测试自己的视频库：三段 100 字节的视频
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string library = Path.Combine(root, "library");
            Directory.CreateDirectory(library);
            foreach (var name in new[] { "a", "b", "c" })
            {
                File.WriteAllBytes(Path.Combine(library, name + ".mp4"), Enumerable.Repeat((byte)name[0], 100).ToArray());
            }
            // The catalog uses unquoted keys and single quotes, which Json.NET accepts. Tag "Sea"
            // still matches query "sea", so all three come back in catalog order.
            File.WriteAllText(Path.Combine(library, "catalog.json"),
                "[{ id: 1, duration: 5, tags: ['Sea'], video: 'a.mp4', thumbnail: 'a.png' }," +
                " { id: 2, duration: 6, tags: ['sea'], video: 'b.mp4', thumbnail: 'b.png' }," +
                " { id: 3, duration: 7, tags: ['sea'], video: 'c.mp4', thumbnail: 'c.png' }]");
            // The variable is process-wide, so other tests in the same run see it too.
            Environment.SetEnvironmentVariable("PEXELS_LIBRARY", library);
            var videos = (await new PexelsClient("key").SearchVideosAsync("sea", "", "", "", 1, 80)).videos;

            var settings = new AppSettings();
            var cache = new VideoCacheManager(settings, Path.Combine(root, "VideoCache"));

            string first = cache.GetLocalPath(videos[0]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(library, "a.mp4")), File.ReadAllBytes(first));
            var entry = settings.VideoCache[videos[0].video_files[0].link];
            Assert.Equal(100, entry.FileSizeBytes);
            Assert.Equal(videos[0].image, entry.ThumbnailUrl);
            Assert.True(entry.ManagedByApp);

            File.Delete(Path.Combine(library, "a.mp4"));
            // With the source deleted, a second download would fail, so an equal path proves
            // reuse.
            Assert.Equal(first, cache.GetLocalPath(videos[0]));

            // 上限 250 字节：再取两段时，最久未用的 a 被删除，不归程序管理的文件保留
            string unmanaged = Path.Combine(root, "own.mp4");
            File.WriteAllBytes(unmanaged, new byte[500]);
            settings.VideoCache["own"] = new VideoCacheItem { LocalPath = unmanaged, FileSizeBytes = 500, ManagedByApp = false };
            settings.VideoCacheMaxBytes = 250;
            // The managed total is now 200 bytes (a and b), within the cap, so a survives; the
            // unmanaged 500 bytes are not counted.
            string second = cache.GetLocalPath(videos[1]);
            Assert.True(File.Exists(first));
            // The managed total reaches 300 bytes, over 250, so a, the least recently used, is
            // deleted, leaving 200.
            cache.GetLocalPath(videos[2]);

            Assert.False(File.Exists(first));
            Assert.False(settings.VideoCache.ContainsKey(videos[0].video_files[0].link));
            Assert.True(File.Exists(second));
            Assert.True(File.Exists(unmanaged));
        }
    }
}
