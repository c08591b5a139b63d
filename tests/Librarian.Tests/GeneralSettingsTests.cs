/*
 * Saves GeneralSettings from one instance and loads them into another, checking that each value
 * survives the round trip, including a polling interval of 86400.
 */
using Librarian;
using Xunit;

namespace Librarian.Tests
{
    public class GeneralSettingsTests
    {
        [Fact]
        public void SavedSettingsLoadBack_AndAnOutOfRangeIntervalFallsBackToThirty()
        {
            GeneralSettings saved = new GeneralSettings();
            saved.UserNameStyle = GeneralSettings.DisplayStyle.RealName;
            saved.DataPollingEnabled = false;
            saved.DataPollingInterval = 86400;
            saved.Save();

            GeneralSettings loaded = new GeneralSettings();
            loaded.Load();
            Assert.Equal(GeneralSettings.DisplayStyle.RealName, loaded.UserNameStyle);
            Assert.False(loaded.DataPollingEnabled);
            Assert.Equal(86400, loaded.DataPollingInterval);

            // An interval of 4 is rejected on Load and replaced by 30. Reloading the same instance
            // shows that Load overwrites the value it held before.
            saved.DataPollingInterval = 4;
            saved.Save();
            loaded.Load();
            Assert.Equal(30, loaded.DataPollingInterval);
        }
    }
}
