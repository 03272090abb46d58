/*
 * Searches Pexels for videos and lets the user pick one from a grid of thumbnail cards, handing it
 * back through SelectedVideo with a true dialog result. The constructor localizes captions and,
 * when showWindow is true, searches for the given or default keyword. With showWindow false no
 * request is made, and a caller can instead await LoadVideosAsync and read Videos without building
 * any grid. LoadVideos rebuilds the grid on each search or refresh and replaces the shared videos
 * list. Blank keywords fall back to the localized default, and to Nature when that is blank too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PexelsDotNetSDK.Api;
using PexelsDotNetSDK.Models;

namespace WallpaperApp
{
    public partial class VideoSelectionWindow : Window
    {
        private PexelsClient pexelsClient;
        /// <summary>
        /// Null until a search returns results; both loaders replace it instead of appending to it.
        /// </summary>
        private List<Video> videos;

        public Video SelectedVideo { get; private set; }
        /// <summary>
        /// Returns the list itself, not a copy, and is null if no search has yet returned results.
        /// </summary>
        public List<Video> Videos => videos;

        /// <summary>
        /// Example: a localized value of "  " trims to empty and yields Nature; a null from App.T
        /// counts as empty.
        /// </summary>
        private string GetDefaultSearchKeyword()
        {
            string keyword = (App.T("DefaultSearchKeyword") ?? string.Empty).Trim();
            return string.IsNullOrWhiteSpace(keyword) ? "Nature" : keyword;
        }

        /// <summary>
        /// Any lookup or format failure is swallowed, so missing texts cannot stop the window from
        /// opening.
        /// </summary>
        private void ApplyLocalizedText()
        {
            try
            {
                Title = App.T("VideoSelectionTitle");
                if (lblSearchKeyword != null) lblSearchKeyword.Text = App.T("LblSearchKeyword");
                if (btnSearch != null) btnSearch.Content = App.T("BtnSearch");
                if (btnRefresh != null) btnRefresh.Content = App.T("BtnRefresh");
                if (btnCancel != null) btnCancel.Content = App.T("BtnCancel");
                if (txtHint != null) txtHint.Text = string.Format(App.T("HintDefaultKeywordFormat"), GetDefaultSearchKeyword());
            }
            catch { }
        }

        public VideoSelectionWindow(string searchQuery = "Nature", bool showWindow = true)
        {
            InitializeComponent();
            // 初始化PexelsClient
            pexelsClient = new PexelsClient("YOUR_PEXELS_API_KEY");

            ApplyLocalizedText();
            
            // 只有在showWindow为true时才加载视频
            if (showWindow)
            {
                // The keyword is written back into the search box so Search and Refresh repeat the
                // same query.
                string normalized = string.IsNullOrWhiteSpace(searchQuery) ? GetDefaultSearchKeyword() : searchQuery.Trim();
                txtSearch.Text = normalized;
                LoadVideos(normalized);
            }
        }
        
        /// <summary>
        /// Being async void, it is started without awaiting, and an exception escaping it would not
        /// reach the caller, so everything is caught inside.
        /// </summary>
        private async void LoadVideos(string searchQuery = null)
        {
            // The grid is cleared before the request, so a failed search leaves it empty while
            // videos keeps its previous list.
            try
            {
                // 清空视频网格
                videoGrid.Children.Clear();

                // Repeats the blank-keyword fallback so every caller gets the same rule.
                string keyword = string.IsNullOrWhiteSpace(searchQuery) ? GetDefaultSearchKeyword() : searchQuery.Trim();

                var response = await pexelsClient.SearchVideosAsync(keyword, "", "", "", 1, 80);
                if (response?.videos != null)
                {
                    // Copied into a list once so the cards and the Videos property share the same
                    // items.
                    videos = response.videos.ToList();

                    foreach (var video in videos)
                    {
                        // 创建缩略图按钮
                        AddVideoThumbnail(video);
                    }
                }
                else
                {
                    // Only a null result reaches this message; an empty list leaves the grid blank
                    // with no notice.
                    MessageBox.Show(string.Format(App.T("MsgNoVideosFoundFormat"), keyword), App.T("MsgInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(App.T("MsgLoadVideosFailedPrefix") + ex.Message, App.T("MsgError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        // 公共方法，允许外部调用加载视频（默认使用 Nature）
        public async System.Threading.Tasks.Task LoadVideosAsync(string searchQuery = "Nature")
        {
            // Unlike LoadVideos, this neither touches the grid nor shows messages nor applies the
            // blank-keyword fallback; any failure sets videos to an empty list, so Videos is not
            // null once it completes.
            try
            {
                var response = await pexelsClient.SearchVideosAsync(searchQuery, "", "", "", 1, 80);
                if (response?.videos != null)
                {
                    videos = response.videos.ToList();
                }
                else
                {
                    videos = new List<Video>();
                }
            }
            catch (Exception)
            {
                videos = new List<Video>();
            }
        }
        
        /// <summary>
        /// The card's only link to its video is the select button's Tag, which VideoButton_Click
        /// reads back. If video.image is not an absolute URI, the Uri constructor throws, ending
        /// the LoadVideos loop in its catch with the cards added so far kept.
        /// </summary>
        private void AddVideoThumbnail(Video video)
        {
            // 创建视频缩略图容器
            var border = new Border
            {
                BorderBrush = System.Windows.Media.Brushes.LightGray,
                BorderThickness = new Thickness(1),
                Margin = new Thickness(5),
                CornerRadius = new CornerRadius(5)
            };
            
            var stackPanel = new StackPanel
            {
                Width = 200,
                Margin = new Thickness(5)
            };
            
            // 创建视频缩略图
            var thumbnail = new Image
            {
                Height = 120,
                Stretch = System.Windows.Media.Stretch.UniformToFill,
                Source = new BitmapImage(new Uri(video.image))
            };
            
            // 创建视频信息
            var info = new TextBlock
            {
                Text = string.Format(App.T("VideoSelectionVideoInfoFormat"), video.duration, video.id),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            
            // 创建选择按钮
            var selectButton = new Button
            {
                Content = App.T("BtnSelectVideo"),
                Margin = new Thickness(0, 5, 0, 0),
                Tag = video
            };
            selectButton.Click += VideoButton_Click;
            
            // 添加到页面
            stackPanel.Children.Add(thumbnail);
            stackPanel.Children.Add(info);
            stackPanel.Children.Add(selectButton);
            border.Child = stackPanel;
            
            // 添加到网格
            videoGrid.Children.Add(border);
        }
        
        /// <summary>
        /// The pattern checks ignore clicks from anything but a button tagged with a Video.
        /// </summary>
        private void VideoButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is Video selectedVideo)
            {
                SelectedVideo = selectedVideo;
                DialogResult = true;
                Close();
            }
        }
        
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            string searchQuery = string.IsNullOrWhiteSpace(txtSearch.Text)
                ? GetDefaultSearchKeyword()
                : txtSearch.Text.Trim();
            LoadVideos(searchQuery);
        }
        
        /// <summary>
        /// Same normalization as Search; Refresh simply reruns whatever is in the box.
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            string searchQuery = string.IsNullOrWhiteSpace(txtSearch.Text)
                ? GetDefaultSearchKeyword()
                : txtSearch.Text.Trim();
            LoadVideos(searchQuery);
        }
        
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // SelectedVideo is left as it was, so only a true dialog result means it holds a fresh
            // choice.
            DialogResult = false;
            Close();
        }
    }
}
