/*
 * Drives the game from launch through the splash, loading and title scenes. The tests check fades,
 * scene order, music, camera fit, first-run preferences, language buttons and the blinking prompt.
 * Each test starts the game through the base class, then advances time with Wait, so every
 * assertion is tied to seconds elapsed since launch.
 */
using System.Globalization;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashFadesThenTitleLoadsThroughLoadingWithItsMusic()
    {
        // A 4:3 screen; the camera assertions at the end depend on this ratio.
        Screen.width = 1024;
        Screen.height = 768;
        Start();
        // At 0.26 s the splash is partway through its fade-in, so alpha lies between the bounds
        // rather than at 0 or 1.
        Wait(0.26);
        float fadingIn = Find<SpriteRenderer>("Cregit_Image").color.a;
        Assert.InRange(fadingIn, 0.2f, 0.8f);
        Wait(2);
        Assert.Equal(1f, Find<SpriteRenderer>("Cregit_Image").color.a);
        Wait(1.5);
        Assert.InRange(Find<SpriteRenderer>("Cregit_Image").color.a, 0.2f, 0.8f);
        Assert.Equal("Cregit", SceneManager.GetActiveScene().name);
        // At 4.26 s the loading overlay is up. One second later Title is active, the overlay is
        // gone and the loading sprite is fully transparent.
        Wait(0.5);
        Assert.NotNull(Find("LoadingCanvas"));
        Assert.Equal("loading", Find<SpriteRenderer>("Loading").sprite.name);
        Wait(1);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Null(Find("LoadingCanvas"));
        Assert.Equal(0f, Find<SpriteRenderer>("Loading").color.a);
        AudioSource bgm = Global.GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying);
        Assert.Equal("Title", bgm.clip.name);
        Assert.Equal(1f, bgm.volume);

        Camera camera = Find<Camera>("Main Camera");
        // For 1024x768, a viewport of width 4/3 starting at x = -1/6 ends at 7/6, so it overhangs
        // each side by 1/6; the orthographic size is 5 scaled by the same 4/3, about 6.667.
        Assert.Equal(-1f / 6f, camera.rect.x, 3);
        Assert.Equal(4f / 3f, camera.rect.width, 3);
        Assert.Equal(5f * 4f / 3f, camera.orthographicSize, 3);
    }

    [Fact]
    public void FirstStartIssuesUidSavesDefaultsAndCreatesUserLaterStartsUpdate()
    {
        // A fresh temp file gives an empty preference store, so the first start takes the
        // first-run path.
        string prefs = System.IO.Path.GetTempFileName();
        PlayerPrefs.FilePath = prefs;
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // A zh-CN culture should yield language 2 and the Chinese title art; the finally block
        // restores the culture for later tests.
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        try
        {
            StartToTitle();
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
        string uid = PlayerPrefs.GetString("UID");
        Assert.Matches("^[0-9]{12}[a-z]{4}$", uid);
        Assert.Equal(2, PlayerPrefs.GetInt("Language"));
        Assert.Equal(2, Global.Lang);
        Assert.Equal("title_cn", Find<SpriteRenderer>("Title_Image").sprite.name);
        Assert.Equal(-2f, PlayerPrefs.GetFloat("LoseCount"));
        Assert.Equal("NoName", PlayerPrefs.GetString("UserName"));
        Assert.Equal(Application.version, PlayerPrefs.GetString("Appver"));
        Assert.True(PlayerPrefs.HasKey("L_UseC08") && PlayerPrefs.HasKey("CountStory") && PlayerPrefs.HasKey("Block3"));
        Assert.Contains("log: 初回登録", Output.ToString());

        // The path is reassigned after the reset so the second start reads the file the first
        // wrote.
        PlayerPrefs.SetInt("Language", 1);
        Player.Reset();
        PlayerPrefs.FilePath = prefs;
        StartToTitle();
        Assert.Equal(uid, PlayerPrefs.GetString("UID"));
        Assert.Equal(1, Global.Lang);
        // Splitting yields one more piece than there are occurrences, so the registration log
        // appeared exactly once across both starts.
        Assert.Equal(1, Output.ToString().Split("初回登録").Length - 1);
    }

    [Fact]
    public void LanguageButtonsSetTheLanguageGrayTheOthersAndSwitchTheTitle()
    {
        StartToTitle();
        Assert.True(Game.Tap("Btn_Japanese"));
        Assert.Equal(0, Global.Lang);
        Assert.Equal(0, PlayerPrefs.GetInt("Language"));
        Assert.Equal("title_ja", Find<SpriteRenderer>("Title_Image").sprite.name);
        Assert.Equal(0f, Find<_2dxFX_GrayScale>("Btn_Japanese")._EffectAmount);
        Assert.Equal(1f, Find<_2dxFX_GrayScale>("Btn_English")._EffectAmount);
        Assert.Equal(1f, Find<_2dxFX_GrayScale>("Btn_CN")._EffectAmount);

        Game.Tap("Btn_English");
        Assert.Equal("title_en", Find<SpriteRenderer>("Title_Image").sprite.name);
        Assert.Equal(1f, Find<_2dxFX_GrayScale>("Btn_Japanese")._EffectAmount);
        Assert.Equal(0f, Find<_2dxFX_GrayScale>("Btn_English")._EffectAmount);
    }

    [Fact]
    public void TouchImageBlinksAndNextLoadsMenu()
    {
        StartToTitle();
        SpriteRenderer touch = Find<SpriteRenderer>("Touch_Image");
        bool hidden = false, shown = false;
        // 100 polls of 0.02 s cover about 2 s. A shown frame only counts after a hidden one, so
        // the prompt must vanish and then return.
        for (int i = 0; i < 100; i++)
        {
            Wait(0.02);
            hidden |= touch.color.a == 0f;
            shown |= hidden && touch.color.a == 1f;
        }
        Assert.True(hidden && shown);
        Assert.True(Game.Tap("Btn_Next"));
        Assert.Null(Find("Btn_Next"));
        Wait(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal("Title", Global.GetComponent<AudioSource>().clip.name);
    }
}
