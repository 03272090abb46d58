/// <summary>
/// One wallpaper entry: its path, its title, whether it is an image, and its duration in seconds.
/// </summary>
public class WallpaperItem
{
    public string Path { get; set; }
    public string Title { get; set; }
    public bool IsImage { get; set; }
    public int Duration { get; set; }  // 时长（秒）
}
