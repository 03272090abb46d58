/*
 * Lists the image and video files of a chosen folder and opens a modal preview for any of them.
 * Online videos are picked in a selection dialog, downloaded through VideoCacheManager off the UI
 * thread, and then added and previewed like local files. The chosen folder and the last played
 * video go into App.Settings, which App saves at exit. The wallpaper player is initialized on the
 * first PlayVideoWallpaper call and closed with the window. The stop, volume and hide-desktop
 * buttons call the player directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WallpaperApp
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Extensions are compared after ToLowerInvariant, so these entries must stay lower case;
        /// "Photo.JPG" gives ".jpg" and matches.
        /// </summary>
        private static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp" };
        private static readonly string[] videoExtensions = { ".mp4", ".avi", ".wmv", ".mkv" };

        private readonly PhoenyCoreWrapper.Player player = new PhoenyCoreWrapper.Player();
        /// <summary>
        /// Set only by a successful Initialize; after a failure the next PlayVideoWallpaper call
        /// tries Initialize again.
        /// </summary>
        private bool playerInitialized;
        /// <summary>
        /// App.Settings is read when the window is constructed, so this must happen after OnStartup
        /// has replaced the default settings object; otherwise cache entries would go into an
        /// object that is never saved.
        /// </summary>
        private readonly VideoCacheManager videoCache = new VideoCacheManager(App.Settings, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RizzView", "VideoCache"));

        public MainWindow()
        {
            InitializeComponent();

            // Any exception from the lookups, such as an invalid culture, is swallowed: captions
            // set before it keep their text and the rest keep their XAML text. A missing key gives
            // null and an empty caption.
            try
            {
                Title = App.T("MainTitle");
                btnOpenFolder.Content = App.T("BtnOpenFolder");
                btnOnlineVideos.Content = App.T("BtnOnlineVideos");
                lblWallpapers.Text = App.T("LblWallpapers");
                lblFavorites.Text = App.T("LblFavorites");
                btnStopVideo.Content = App.T("BtnStopVideo");
                btnVolumeDown.Content = App.T("BtnVolumeDown");
                btnVolumeUp.Content = App.T("BtnVolumeUp");
                btnHideDesktop.Content = App.T("BtnHideDesktop");
            }
            catch { }

            // 启动时列出上次打开的文件夹
            if (Directory.Exists(App.Settings.DefaultImportPath))
            {
                // Directory.Exists is false for a null or empty path, so a first start with no
                // saved folder lists nothing.
                LoadFolder(App.Settings.DefaultImportPath);
            }
        }

        /// <summary>
        /// Replaces the list with the top-level files of the folder only; subfolders are not
        /// searched, and an unreadable folder throws to the caller.
        /// </summary>
        private void LoadFolder(string folder)
        {
            lstWallpapers.Items.Clear();
            foreach (var file in Directory.GetFiles(folder))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                // isImage is computed once and used both for the filter and for the item's flag;
                // ".mp4" passes as a video with IsImage false.
                bool isImage = imageExtensions.Contains(extension);
                if (isImage || videoExtensions.Contains(extension))
                {
                    lstWallpapers.Items.Add(new WallpaperItem { Path = file, Title = Path.GetFileName(file), IsImage = isImage });
                }
            }
        }

        private void BtnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.SelectedPath = App.Settings.DefaultImportPath ?? string.Empty;

            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Saved before listing, so the next start lists this folder again.
                App.Settings.DefaultImportPath = folderDialog.SelectedPath;
                LoadFolder(folderDialog.SelectedPath);
            }
        }

        private void LstItems_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The pattern check skips a null selection or an item of another type.
            if (((ListBox)sender).SelectedItem is WallpaperItem item)
            {
                ShowPreview(item);
            }
        }

        private void ShowPreview(WallpaperItem item)
        {
            var previewWindow = new PreviewWindow(item);
            previewWindow.Owner = this;
            // ShowDialog blocks here until the preview is closed.
            previewWindow.ShowDialog();
        }

        private async void BtnOnlineVideos_Click(object sender, RoutedEventArgs e)
        {
            var selectionWindow = new VideoSelectionWindow();
            selectionWindow.Owner = this;
            if (selectionWindow.ShowDialog() != true)
            {
                return;
            }

            try
            {
                // 先把选中的视频下载到本地缓存
                var video = selectionWindow.SelectedVideo;
                // The download runs on a worker thread so the window stays responsive; await
                // resumes on the UI thread, which the list update below needs.
                string localPath = await Task.Run(() => videoCache.GetLocalPath(video));
                // The title is the cache file name: a video with id 3 and an .mp4 link gives
                // "3.mp4".
                var item = new WallpaperItem { Path = localPath, Title = Path.GetFileName(localPath), IsImage = false, Duration = video.duration };
                lstWallpapers.Items.Add(item);
                ShowPreview(item);
            }
            catch (Exception ex)
            {
                // Download failures are reported here; without this catch, an exception in an
                // async void handler would escape to the dispatcher.
                System.Windows.Forms.MessageBox.Show(App.T("MsgDownloadVideoFailedPrefix") + ex.Message, App.T("MsgError"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public void AddToFavorites(WallpaperItem item)
        {
            // Duplicates are detected by exact Path equality, so adding the same file twice keeps
            // one entry.
            if (!lstFavorites.Items.Cast<WallpaperItem>().Any(favorite => favorite.Path == item.Path))
            {
                lstFavorites.Items.Add(item);
            }
        }

        /// <summary>
        /// Throws on a failed initialize or play, so callers must catch. LastVideoPath is recorded
        /// only after Play succeeds.
        /// </summary>
        public void PlayVideoWallpaper(string path)
        {
            if (!playerInitialized)
            {
                playerInitialized = player.Initialize();
                if (!playerInitialized)
                {
                    throw new Exception(App.T("MsgPlayerInitFailed"));
                }
            }

            if (!player.Play(path))
            {
                throw new Exception(App.T("MsgPlayVideoFailed"));
            }
            App.Settings.LastVideoPath = path;
        }

        private void BtnStopVideo_Click(object sender, RoutedEventArgs e)
        {
            player.Stop();
        }

        private void BtnVolumeDown_Click(object sender, RoutedEventArgs e)
        {
            player.VolumeDown();
        }

        private void BtnVolumeUp_Click(object sender, RoutedEventArgs e)
        {
            player.VolumeUp();
        }

        private void BtnHideDesktop_Click(object sender, RoutedEventArgs e)
        {
            player.HideDesktop();
        }

        protected override void OnClosed(EventArgs e)
        {
            // 关闭窗口时释放播放器
            player.Close();
            base.OnClosed(e);
        }
    }
}
