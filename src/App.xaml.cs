/*
 * Keeps one AppSettings object for the whole app. It loads the object from settings.json under the
 * roaming application-data folder at startup and saves it there at exit. T looks up resource
 * strings in the culture named by Settings.Language.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace WallpaperApp
{
    public partial class App : Application
    {
        private static readonly string settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RizzView", "settings.json");

        public static AppSettings Settings { get; private set; } = new AppSettings();

        // 按当前语言取文本，未知的键返回 null
        public static string T(string key)
        {
            // new CultureInfo throws if Settings.Language is not a valid culture name, so a bad
            // stored language makes every call fail.
            return WallpaperApp.Properties.Resources.ResourceManager.GetString(key, new CultureInfo(Settings.Language));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Settings = AppSettings.Load(settingsPath);
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Save(settingsPath);
            base.OnExit(e);
        }
    }
}
