/*
 * Holds the app's saved preferences and a per-key record of cached video files, and reads and
 * writes them together as one indented JSON file through Newtonsoft.Json. Load falls back to a
 * fresh default instance when the file is missing, and Save creates the target folder before
 * writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace WallpaperApp
{
    public class VideoCacheItem
    {
        public string Url { get; set; }
        public string LocalPath { get; set; }
        public string ThumbnailUrl { get; set; }
        public long FileSizeBytes { get; set; }
        public DateTime LastAccessUtc { get; set; }
        /// <summary>
        /// A new entry starts as true, and so does one loaded from JSON that omits the field,
        /// because the initializer runs before deserialization sets properties.
        /// </summary>
        public bool ManagedByApp { get; set; } = true;
    }

    public class AppSettings
    {
        public string LastImagePath { get; set; }
        public string LastVideoPath { get; set; }
        public bool AutoChangeEnabled { get; set; }
        public bool HideDesktopEnabled { get; set; }
        public string SkinName { get; set; } = "Light";
        public double Volume { get; set; } = 0.5;
        public string ChangeFrequency { get; set; } = "1小时";
        public string AudioMode { get; set; } = "开";
        public string Language { get; set; } = "zh-CN";
        public string DefaultImportPath { get; set; }
        public string DefaultVideoPath { get; set; }
        public Dictionary<string, VideoCacheItem> VideoCache { get; set; } = new Dictionary<string, VideoCacheItem>();
        /// <summary>
        /// 2147483648 is one more than int.MaxValue, so this limit needs a long.
        /// </summary>
        public long VideoCacheMaxBytes { get; set; } = 2147483648; // 2 GB

        // 文件不存在时使用默认设置
        public static AppSettings Load(string path)
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(path)) : new AppSettings();
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
