// Stand-in for the Pexels SDK and the Pexels web service, which can't be had here.
// It searches a local video library instead of the web: the folder named by the
// environment variable PEXELS_LIBRARY, whose catalog.json lists one entry per video
// (id, duration, tags, video, thumbnail). Only the members RizzView calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PexelsDotNetSDK.Models;

namespace PexelsDotNetSDK.Models
{
    public class Video
    {
        public int id { get; set; }
        public string image { get; set; }
        public int duration { get; set; }
        public List<VideoFile> video_files { get; set; }
    }

    public class VideoFile
    {
        public string link { get; set; }
    }

    public class VideoPage
    {
        public List<Video> videos { get; set; }
    }
}

namespace PexelsDotNetSDK.Api
{
    public class PexelsClient
    {
        private class CatalogEntry
        {
            public int id { get; set; }
            public int duration { get; set; }
            public List<string> tags { get; set; }
            public string video { get; set; }
            public string thumbnail { get; set; }
        }

        // 本地库不需要 API key
        public PexelsClient(string apiKey)
        {
        }

        /// <summary>
        /// Unlike the Pexels API, which uses orientation, size and locale to narrow a search, this
        /// stub ignores those arguments and keeps only entries having a tag equal to the query,
        /// ignoring case.
        /// </summary>
        public Task<VideoPage> SearchVideosAsync(string query, string orientation, string size, string locale, int page, int perPage)
        {
            return Task.Run(() =>
            {
                string library = Environment.GetEnvironmentVariable("PEXELS_LIBRARY");
                if (string.IsNullOrEmpty(library))
                {
                    throw new InvalidOperationException("PEXELS_LIBRARY is not set: it must name the folder of the local video library");
                }
                if (!Directory.Exists(library))
                {
                    throw new DirectoryNotFoundException("PEXELS_LIBRARY names a folder that does not exist: " + library);
                }

                var catalog = JsonConvert.DeserializeObject<List<CatalogEntry>>(File.ReadAllText(Path.Combine(library, "catalog.json")));
                return new VideoPage
                {
                    videos = catalog
                        .Where(entry => entry.tags.Contains(query, StringComparer.OrdinalIgnoreCase))
                        .Skip((page - 1) * perPage)
                        .Take(perPage)
                        .Select(entry => new Video
                        {
                            id = entry.id,
                            duration = entry.duration,
                            image = FileUri(library, entry.thumbnail),
                            video_files = new List<VideoFile> { new VideoFile { link = FileUri(library, entry.video) } }
                        })
                        .ToList()
                };
            });
        }

        private static string FileUri(string library, string file)
        {
            return new Uri(Path.GetFullPath(Path.Combine(library, file))).AbsoluteUri;
        }
    }
}
