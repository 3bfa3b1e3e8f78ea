/*
 * Checks that SharedStrings returns language-dependent text for a key, and either a fixed marker
 * or the caller's default for an unknown key.
 */
using Fennotor.WorkPlan.Strings;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class StringsTests
    {
        [Fact]
        public void LanguageSwitchGivesOtherText()
        {
            // LanguageName is static shared state, so each test sets it before reading instead of
            // relying on another test's setting.
            SharedStrings.LanguageName = "english";
            Assert.Equal("Error", SharedStrings.GetString("workplan.common.captions.error"));
            SharedStrings.LanguageName = "norwegian";
            Assert.Equal("Feil", SharedStrings.GetString("workplan.common.captions.error"));
        }

        [Fact]
        public void MissingKeyGivesMarkerOrDefault()
        {
            SharedStrings.LanguageName = "french";
            Assert.Equal("STRING NOT FOUND", SharedStrings.GetString("workplan.no_such_key"));
            Assert.Equal("x", SharedStrings.GetStringOrDefault("workplan.no_such_key", "x"));
        }
    }
}
