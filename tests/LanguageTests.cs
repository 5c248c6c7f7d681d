/*
 * Switches the process culture through LanguageSelecter for each LanguageMode entry and checks
 * that MessageLabel texts and option names follow it, with exactly one "MessageLabel" property
 * notice per switch. A second test checks that a ConfigList's Update raises a single Reset.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using IchigoLauncher.Resource;
using IchigoLauncher.Src.Model;
using Xunit;

namespace IchigoLauncher.Tests
{
    /// <summary>
    /// One class, since the culture is shared by the whole process.
    /// </summary>
    public class LanguageTests
    {
        [Fact]
        public void EachLanguageSwitchesTextsAndOptionNames()
        {
            // Title, ScreenMode[0] and ShadowMode[2] in each language.
            var expected = new Dictionary<string, string[]>
            {
                { "ja-JP", new[] { "ランチャー", "フルスクリーン", "高" } },
                { "en-US", new[] { "Launcher", "Full screen", "High" } },
            };
            // Collects every property name that the shared LanguageSelecter raises while the
            // handler is attached.
            var raised = new List<string>();
            PropertyChangedEventHandler handler = (sender, e) => raised.Add(e.PropertyName);
            LanguageSelecter.Current.PropertyChanged += handler;
            try
            {
                foreach (var entry in Config.LanguageMode)
                {
                    // Cleared for each language so that the assertion below sees only the notices
                    // from this switch.
                    raised.Clear();
                    // IDs are list positions, so the English entry's ID 1 selects
                    // LanguageLocale[1], "en-US".
                    LanguageSelecter.Current.ChangeCulture(Config.LanguageLocale[entry.ID]);

                    var texts = expected[Config.LanguageLocale[entry.ID]];
                    Assert.Equal(texts[0], MessageLabel.Title);
                    Assert.Equal(texts[1], Config.ScreenMode[0].ToString());
                    Assert.Equal(texts[2], Config.ShadowMode[2].ToString());
                    Assert.Equal(new[] { "MessageLabel" }, raised);
                }
            }
            finally
            {
                // Detached in finally so that the shared selector stops writing into this list
                // even when an assertion fails.
                LanguageSelecter.Current.PropertyChanged -= handler;
            }
        }

        [Fact]
        public void UpdateRaisesReset()
        {
            var actions = new List<NotifyCollectionChangedAction>();
            Config.AntialiasMode.CollectionChanged += (sender, e) => actions.Add(e.Action);

            Config.AntialiasMode.Update();

            // Assert.Single fails on zero or several events and returns the one action.
            Assert.Equal(NotifyCollectionChangedAction.Reset, Assert.Single(actions));
        }
    }
}
