/*
 * Saves a string and a Size under one config name, then reads them back through a second instance
 * built from the same name, and checks that a key never set gives back its int default.
 */
using System;
using System.IO;
using EvvoNia;
using Xunit;

namespace ACE.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreSavedAndReloaded()
        {
            AceApplicationSettings settings = new AceApplicationSettings("SettingsTests.config");
            settings.SetSetting("Name", "value");
            settings.SetSetting("Size", new System.Drawing.Size(640, 480));
            settings.Save();

            // Local application data must resolve under TestEnvironment.Home in this process
            // before the reload is checked.
            Assert.StartsWith(TestEnvironment.Home, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            AceApplicationSettings reloaded = new AceApplicationSettings("SettingsTests.config");
            Assert.Equal("value", reloaded.GetSettingAsString("Name"));
            Assert.Equal(new System.Drawing.Size(640, 480), reloaded.GetSettingAsSize("Size", 1, 1));
            // Gives back 7 because "Missing" was never set.
            Assert.Equal(7, reloaded.GetSettingAsInt("Missing", 7));
        }
    }
}
