/*
 * Runs the wallpaper player through its lifecycle on a small temporary file: a full Initialize,
 * Play, volume, hide-desktop, Stop and Close pass, and the cases in which Play must refuse.
 */
using System;
using System.IO;
using Xunit;

namespace WallpaperApp.Tests
{
    public class PlayerTests
    {
        private static string CreateVideoFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // The non-ASCII file name makes Play also handle such a path.
            string path = Path.Combine(folder, "动态壁纸.mp4");
            File.WriteAllBytes(path, new byte[] { 0, 0, 0, 24 });
            return path;
        }

        [Fact]
        public void SetsVideoAsLiveWallpaper()
        {
            var player = new PhoenyCoreWrapper.Player();

            Assert.True(player.Initialize());
            Assert.True(player.Play(CreateVideoFile()));
            player.VolumeDown();
            player.VolumeUp();
            player.HideDesktop();
            Assert.True(player.Stop());
            player.Close();
        }

        [Fact]
        public void RefusesPlayWithoutInitializeEmptyPathMissingFileOrAfterClose()
        {
            var player = new PhoenyCoreWrapper.Player();
            string video = CreateVideoFile();

            // Expected rules: InvalidOperationException before Initialize and after Close,
            // ArgumentException for an empty path, and false rather than an exception for a
            // missing file.
            Assert.Throws<InvalidOperationException>(() => player.Play(video));
            Assert.True(player.Initialize());
            Assert.Throws<ArgumentException>(() => player.Play(""));
            Assert.False(player.Play(video + ".missing"));
            player.Close();
            Assert.Throws<InvalidOperationException>(() => player.Play(video));
        }
    }
}
