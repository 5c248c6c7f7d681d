using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using IchigoLauncher.Resource;

namespace IchigoLauncher.Src.Model
{
    /// <summary>
    /// One option list; each ID is its position, since saved files store the index.
    /// </summary>
    public class ConfigList : ObservableCollection<ConfigModel>
    {
        public ConfigList(params Func<string>[] names)
        {
            foreach (var name in names)
            {
                Add(new ConfigModel { ID = Count, Name = name });
            }
        }

        /// <summary>
        /// Makes bound selectors read the names again after a culture change.
        /// </summary>
        public void Update()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// The option lists that the window offers; names follow MessageLabel's culture.
    /// </summary>
    public static class Config
    {
        // ScreenMode[1] takes no resolution, since it has the desktop's size.
        public static ConfigList ScreenMode { get; } = new ConfigList(() => MessageLabel.FullScreen, () => MessageLabel.Borderless, () => MessageLabel.Window);
        public static ConfigList AntialiasMode { get; } = new ConfigList(() => MessageLabel.Low, () => MessageLabel.Middle, () => MessageLabel.High);
        public static ConfigList ShadowMode { get; } = new ConfigList(() => MessageLabel.Low, () => MessageLabel.Middle, () => MessageLabel.High);

        // Each language is named in itself, so these names are not translated.
        public static ConfigList LanguageMode { get; } = new ConfigList(() => "日本語", () => "English");

        // Culture names in LanguageMode's order.
        public static string[] LanguageLocale { get; } = { "ja-JP", "en-US" };
    }
}
