/*
 * Tests the language chosen for each platform and device language, its storage under the
 * GameLanguage preference, and lookups in the localization table. The login path sets the language
 * through TestEnv.Start. CheckAndSet returns the code and sets both Localization.language and the
 * preference.
 */
using UnityEngine;
using Xunit;

// The language detected per platform, the stored preference, and the localization table.
public class LanguageTests
{
    public LanguageTests() { TestEnv.Reset(); }

    [Fact]
    public void LoginPicksTheDeviceLanguage()
    {
        // These set the platform and system language the game reads.
        Host.Platform = RuntimePlatform.Android;
        Host.Language = SystemLanguage.ChineseSimplified;
        TestEnv.Start();
        Assert.Equal("CHS", Localization.language);
        Assert.Equal("CHS", PlayerPrefs.GetString("GameLanguage"));
        Assert.Equal("已完成", Localization.Get("Building_In_Complete"));
    }

    /// <summary>
    /// On Android, French and other unmapped languages fall back to ENG. A stored CHT wins over
    /// detection, while a stored English gives way to the detected JPN.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.Android, SystemLanguage.ChineseTraditional, "", "CHT")]
    [InlineData(RuntimePlatform.Android, SystemLanguage.Japanese, "", "JPN")]
    [InlineData(RuntimePlatform.Android, SystemLanguage.French, "", "ENG")]
    [InlineData(RuntimePlatform.WindowsPlayer, SystemLanguage.French, "", "ENG")]
    [InlineData(RuntimePlatform.WindowsPlayer, SystemLanguage.Japanese, "English", "JPN")]
    [InlineData(RuntimePlatform.WindowsPlayer, SystemLanguage.Japanese, "CHT", "CHT")]
    public void DetectionMapsThePlatformLanguageUnlessAChoiceIsStored(RuntimePlatform platform, SystemLanguage system, string stored, string expected)
    {
        Host.Platform = platform;
        Host.Language = system;
        // An empty value leaves the preference unset.
        if (stored != "") PlayerPrefs.SetString("GameLanguage", stored);
        Assert.Equal(expected, UseSystemLangByDefault.CheckAndSet());
        Assert.Equal(expected, Localization.language);
        Assert.Equal(expected, PlayerPrefs.GetString("GameLanguage"));
    }
}
