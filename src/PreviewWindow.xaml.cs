/*
 * Shows one WallpaperItem either as a still image or as a paused video with manual play, stop,
 * mute and volume controls, and lets the user apply it as wallpaper, add it to favorites or save a
 * copy. The constructor localizes captions and then calls LoadPreview, which picks the image or
 * video panel from IsImage. Favoriting and video wallpaper are handed to the owning MainWindow, so
 * they only happen when Owner is a MainWindow; image wallpaper goes straight to the Win32
 * SystemParametersInfo call. The isPlaying and isMuted flags mirror the player state between the
 * control handlers, and OnClosed releases the video source.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WallpaperApp
{
    public partial class PreviewWindow : Window
    {
        /// <summary>
        /// Set once in the constructor; every handler reads Path and IsImage from it.
        /// </summary>
        private WallpaperItem currentItem;
        /// <summary>
        /// Drives the single play/pause button; the video is loaded without playing, so false
        /// matches the player's starting state.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// While true the player volume is held at 0, and the slider keeps the level to restore on
        /// unmute.
        /// </summary>
        private bool isMuted = false;

        public PreviewWindow(WallpaperItem item)
        {
            InitializeComponent();
            
            currentItem = item;

            // Captions are cosmetic, so any exception from App.T is swallowed and cannot stop the
            // preview from loading; the null checks skip buttons that are not present.
            try
            {
                Title = App.T("PreviewTitle");
                if (btnBack != null) btnBack.Content = App.T("BtnBackToList");
                if (btnFavorite != null) btnFavorite.Content = App.T("BtnFavorite");
                if (btnDownload != null) btnDownload.Content = App.T("BtnDownloadAs");
            }
            catch { }

            // Must run after InitializeComponent and after currentItem is assigned, because
            // LoadPreview reads both the named controls and the item.
            LoadPreview();
        }
        
        private void LoadPreview()
        {
            // 设置文件名
            txtFileName.Text = Path.GetFileName(currentItem.Path);
            
            // Only one panel is visible at a time; the other is collapsed so it takes no layout
            // space.
            if (currentItem.IsImage)
            {
                // 显示图片
                imgPreview.Visibility = Visibility.Visible;
                videoPreview.Visibility = Visibility.Collapsed;
                
                // A bad path or undecodable file is reported in a message box and leaves the
                // preview empty instead of closing the window.
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(currentItem.Path);
                    // OnLoad decodes the whole file during EndInit, so the file is not held open
                    // afterwards while it is copied or set as wallpaper.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();

                    imgPreview.Source = bitmap;
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(App.T("MsgLoadImageFailedPrefix") + ex.Message, App.T("MsgError"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            else
            {
                // 显示视频
                imgPreview.Visibility = Visibility.Collapsed;
                videoPreview.Visibility = Visibility.Visible;
                
                try
                {
                    // 这里我们简化处理，只加载视频但不尝试直接播放
                    videoPlayer.Source = new Uri(currentItem.Path);
                    // Player and slider start at the same 0.5 level, so an unmute before any
                    // slider move restores what the slider shows.
                    videoPlayer.Volume = 0.5;
                    volumeSlider.Value = 0.5;
                    
                    // 只显示视频控件，不自动播放
                    videoControls.Visibility = Visibility.Visible;
                    // 用户可以通过控制按钮手动播放视频
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(App.T("MsgLoadVideoFailedPrefix") + ex.Message, App.T("MsgError"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            
            // 设置壁纸按钮文字
            btnSetWallpaper.Content = currentItem.IsImage ? App.T("BtnSetDesktopWallpaper") : App.T("BtnSetLiveWallpaper");
        }
        
        /// <summary>
        /// Setting DialogResult is only allowed when the window was opened with ShowDialog; WPF
        /// throws InvalidOperationException otherwise.
        /// </summary>
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            // 设置对话框结果为false，返回列表
            DialogResult = false;
            Close();
        }
        
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // 设置对话框结果为false，关闭预览窗口
            DialogResult = false;
            Close();
        }
        
        /// <summary>
        /// Toggles on isPlaying instead of querying the player; the glyph shows the action the next
        /// click will take.
        /// </summary>
        private void BtnPlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (isPlaying)
            {
                videoPlayer.Pause();
                btnPlayPause.Content = "▶️";
            }
            else
            {
                videoPlayer.Play();
                btnPlayPause.Content = "⏸️";
            }
            
            isPlaying = !isPlaying;
        }
        
        /// <summary>
        /// Stop rewinds the video, and resetting isPlaying sends the next play/pause click down the
        /// Play branch.
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            videoPlayer.Stop();
            btnPlayPause.Content = "▶️";
            isPlaying = false;
        }
        
        /// <summary>
        /// Unmuting restores the slider's current value, not the level at mute time. Example: mute
        /// at 0.5, drag the slider to 0.8, unmute and the volume becomes 0.8.
        /// </summary>
        private void BtnMute_Click(object sender, RoutedEventArgs e)
        {
            if (isMuted)
            {
                videoPlayer.Volume = volumeSlider.Value;
                btnMute.Content = "🔊";
            }
            else
            {
                videoPlayer.Volume = 0;
                btnMute.Content = "🔇";
            }
            
            isMuted = !isMuted;
        }
        
        /// <summary>
        /// While muted the slider only records a level; the player stays at 0 until BtnMute_Click
        /// unmutes.
        /// </summary>
        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isMuted)
            {
                videoPlayer.Volume = volumeSlider.Value;
            }
        }
        
        /// <summary>
        /// Without a MainWindow owner the click does nothing and shows no message.
        /// </summary>
        private void BtnFavorite_Click(object sender, RoutedEventArgs e)
        {
            var main = Owner as MainWindow;
            if (main != null)
            {
                main.AddToFavorites(currentItem);
                System.Windows.Forms.MessageBox.Show(App.T("MsgAddedToFavoritesOk"), App.T("MsgSuccess"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
        }
        
        private void BtnSetWallpaper_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flags save the new wallpaper to the user profile and broadcast the setting
                // change so the desktop updates at once.
                if (currentItem.IsImage)
                {
                    // 设置静态壁纸
                    SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, currentItem.Path, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);
                    System.Windows.Forms.MessageBox.Show(App.T("MsgWallpaperSetOk"), App.T("MsgSuccess"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    // 设置动态壁纸
                    var main = Owner as MainWindow;
                    // Like favoriting, video wallpaper needs a MainWindow owner; without one
                    // nothing happens and no message appears.
                    if (main != null)
                    {
                        main.PlayVideoWallpaper(currentItem.Path);
                        System.Windows.Forms.MessageBox.Show(App.T("MsgVideoSetOk"), App.T("MsgSuccess"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either branch, including any raised inside PlayVideoWallpaper,
                // are reported here.
                System.Windows.Forms.MessageBox.Show(App.T("MsgSetWallpaperFailedPrefix") + ex.Message, App.T("MsgError"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// The filters only shape the dialog; the file's bytes are copied unchanged whatever name
        /// or extension the user picks.
        /// </summary>
        private void BtnDownload_Click(object sender, RoutedEventArgs e)
        {
            // 实现下载功能
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            
            if (currentItem.IsImage)
            {
                saveFileDialog.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp|All Files|*.*";
                saveFileDialog.DefaultExt = Path.GetExtension(currentItem.Path);
            }
            else
            {
                saveFileDialog.Filter = "Video Files|*.mp4;*.avi;*.wmv;*.mkv|All Files|*.*";
                saveFileDialog.DefaultExt = Path.GetExtension(currentItem.Path);
            }

            saveFileDialog.FileName = Path.GetFileName(currentItem.Path);
            
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Overwrite is allowed because the save dialog has already asked before
                    // replacing an existing file.
                    File.Copy(currentItem.Path, saveFileDialog.FileName, true);
                    MessageBox.Show(App.T("MsgFileSavedOk"), App.T("MsgSuccess"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(App.T("MsgSaveFileFailedPrefix") + ex.Message, App.T("MsgError"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// SetLastError lets a failure code be read with Marshal.GetLastWin32Error right after the
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        static extern bool SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        const int SPI_SETDESKWALLPAPER = 20;
        const int SPIF_UPDATEINIFILE = 0x01;
        const int SPIF_SENDCHANGE = 0x02;

        /// <summary>
        /// Stopping and clearing Source releases the video file when the preview closes; image
        /// items never set Source, so the check skips them.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // 关闭窗口时释放资源
            if (videoPlayer.Source != null)
            {
                videoPlayer.Stop();
                videoPlayer.Source = null;
            }
            base.OnClosed(e);
        }
    }
}
