/*
 * Each request goes through GetLocalPath, which downloads the video if needed, stamps its access
 * time and then calls Trim. All bookkeeping lives in the AppSettings.VideoCache dictionary shared
 * with the app, so entries outlive the process once settings are saved. Only entries flagged
 * ManagedByApp are counted against VideoCacheMaxBytes or deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace WallpaperApp
{
    // 把在线视频下载到本地缓存，按 URL 复用，超过上限时删除最久未用的
    public class VideoCacheManager
    {
        private readonly AppSettings settings;
        private readonly string cacheFolder;

        public VideoCacheManager(AppSettings settings, string cacheFolder)
        {
            this.settings = settings;
            this.cacheFolder = cacheFolder;
        }

        public string GetLocalPath(PexelsDotNetSDK.Models.Video video)
        {
            // Only the first video file is used; an empty list throws.
            string url = video.video_files[0].link;
            VideoCacheItem item;
            // An entry whose file has vanished is downloaded again and replaced.
            if (!settings.VideoCache.TryGetValue(url, out item) || !File.Exists(item.LocalPath))
            {
                Directory.CreateDirectory(cacheFolder);
                // The name is the id plus the URL's extension: id 2 with ".../b.mp4" gives
                // "2.mp4".
                string localPath = Path.Combine(cacheFolder, video.id + Path.GetExtension(new Uri(url).AbsolutePath));
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, localPath);
                }

                item = new VideoCacheItem
                {
                    Url = url,
                    LocalPath = localPath,
                    ThumbnailUrl = video.image,
                    FileSizeBytes = new FileInfo(localPath).Length,
                    ManagedByApp = true
                };
                settings.VideoCache[url] = item;
            }

            // Stamped before Trim so the current video counts as the newest.
            item.LastAccessUtc = DateTime.UtcNow;
            Trim(url);
            return item.LocalPath;
        }

        private void Trim(string keepUrl)
        {
            var managed = settings.VideoCache.Where(entry => entry.Value.ManagedByApp).OrderBy(entry => entry.Value.LastAccessUtc).ToList();
            long totalBytes = managed.Sum(entry => entry.Value.FileSizeBytes);
            foreach (var entry in managed)
            {
                // With a cap of 250 and three 100-byte files, one deletion brings 300 down to 200
                // and stops the loop.
                if (totalBytes <= settings.VideoCacheMaxBytes)
                {
                    break;
                }
                // The requested file is never evicted, even if on its own it exceeds the cap.
                if (entry.Key == keepUrl)
                {
                    continue;
                }

                try
                {
                    File.Delete(entry.Value.LocalPath);
                }
                catch (IOException)
                {
                    // 文件正被占用（如正作为动态壁纸播放），保留它
                    continue;
                }
                // Safe while looping because managed is a copied list; File.Delete does not throw
                // for a missing file, so stale entries are dropped too.
                settings.VideoCache.Remove(entry.Key);
                totalBytes -= entry.Value.FileSizeBytes;
            }
        }
    }
}
