/*
 * Shows the title screen and sets up the first run and the display language. Start makes sure the
 * global object exists, fades in the title and schedules the next button. If no UID is stored, it
 * writes defaults for every saved setting and counter, generates a UID and registers the user on
 * the server. Otherwise it sends an update of the basic profile. It ends by applying the stored
 * language, which sets _GLOBAL.Lang, greys out the other language buttons and refreshes the title
 * image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Title : MySceneManager
{
    public GameObject Title_Image;
    public GameObject Touch_Image;
    public GameObject Btn_Next;
    public GameObject Btn_Japanese;
    public GameObject Btn_English;
    public GameObject Btn_CN;

    /// <summary>
    /// Seconds for the title fade; ShowNextBtn waits the same time, so the touch prompt begins once
    /// the title has faded in.
    /// </summary>
    float FadeTime = 0.5f;

    // Use this for initialization
    void Start()
    {
        CreateGLOBAL();

        Title_Image.GetComponent<ObjectControl>().FadeIn(Title_Image, FadeTime);
        StartCoroutine(ShowNextBtn(FadeTime));

        // A twelve-digit local timestamp, year then month, day, hour and minute. D4 and D2
        // zero-pad each part, so 9:05 ends the string with "0905".
        String UID_date = System.DateTime.Now.Year.ToString("D4") + System.DateTime.Now.Month.ToString("D2") + System.DateTime.Now.Day.ToString("D2") +
            System.DateTime.Now.Hour.ToString("D2") + System.DateTime.Now.Minute.ToString("D2");

        // An empty UID marks a first launch, since GetString returns "" for a missing key.
        if (PlayerPrefs.GetString("UID") == string.Empty)
        {
            Debug.Log("初回登録　ユーザーID発行、DBに記録");

            PlayerPrefs.SetString("Tutorial", string.Empty);

            string randomString = UID_date;
            string[] smallEnglish = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
            // Random.Range with int bounds excludes 26, so each index is 0 to 25. Four letters
            // after the twelve digits give a 16-character UID.
            for (int i = 0; i < 4; i++)
            {
                randomString += smallEnglish[UnityEngine.Random.Range(0, 26)];
            }

            PlayerPrefs.SetString("Device", "Android");
            PlayerPrefs.SetFloat("VolumeBGM", 1f);
            PlayerPrefs.SetFloat("VolumeSE", 1f);

            PlayerPrefs.SetString("UID", randomString);
            // LoseCount starts at -2 in both the global object and PlayerPrefs.
            _GLOBAL.GetComponent<_GLOBAL>().LoseCount = -2f;
            PlayerPrefs.SetFloat("LoseCount", -2f);
            PlayerPrefs.SetInt("AutoSkill", 0);
            PlayerPrefs.SetInt("Block3", 0);
            PlayerPrefs.SetString("Appver", Application.version);
            PlayerPrefs.SetString("UserName", "NoName");
            PlayerPrefs.SetInt("WinGame", 0);
            PlayerPrefs.SetInt("LoseGame", 0);
            PlayerPrefs.SetInt("DrawGame", 0);
            PlayerPrefs.SetInt("MaxWin", 0);
            PlayerPrefs.SetInt("MaxLose", 0);
            PlayerPrefs.SetInt("MaxChain", 0);
            PlayerPrefs.SetInt("NowWin",0);
            PlayerPrefs.SetInt("NowLose",0);
            // Eight per-character counters are stored under each prefix, UseC and L_UseC, numbered
            // 01 to 08.
            PlayerPrefs.SetInt("UseC01", 0);
            PlayerPrefs.SetInt("UseC02", 0);
            PlayerPrefs.SetInt("UseC03", 0);
            PlayerPrefs.SetInt("UseC04", 0);
            PlayerPrefs.SetInt("UseC05", 0);
            PlayerPrefs.SetInt("UseC06", 0);
            PlayerPrefs.SetInt("UseC07", 0);
            PlayerPrefs.SetInt("UseC08", 0);
            PlayerPrefs.SetInt("L_WinGame", 0);
            PlayerPrefs.SetInt("L_LoseGame", 0);
            PlayerPrefs.SetInt("L_DrawGame", 0);
            PlayerPrefs.SetInt("CountBT_End", 0);
            PlayerPrefs.SetInt("CountUnit_End", 0);
            PlayerPrefs.SetInt("MaxChain_End", 0);
            PlayerPrefs.SetInt("CountStory", 0);
            PlayerPrefs.SetInt("L_UseC01", 0);
            PlayerPrefs.SetInt("L_UseC02", 0);
            PlayerPrefs.SetInt("L_UseC03", 0);
            PlayerPrefs.SetInt("L_UseC04", 0);
            PlayerPrefs.SetInt("L_UseC05", 0);
            PlayerPrefs.SetInt("L_UseC06", 0);
            PlayerPrefs.SetInt("L_UseC07", 0);
            PlayerPrefs.SetInt("L_UseC08", 0);
            // The first-run language comes from the OS: Japanese gives 0, any Chinese variant
            // gives 2, and everything else gives 1.
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                PlayerPrefs.SetInt("Language", 0);
            }
            else if(Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
            {
                PlayerPrefs.SetInt("Language", 2);
            }
            else
            {
                PlayerPrefs.SetInt("Language", 1);
            }

            // All defaults are written before this call, so Update_user_basic reads them; true
            // targets the create script.
            _GLOBAL.GetComponent<ServerDB>().Update_user_basic(true);
        }
        else
        {
            _GLOBAL.GetComponent<ServerDB>().Update_user_basic(false);
        }

        // Runs on every launch, so a language chosen earlier is restored and re-saved.
        TapSelectLanguageBtn(PlayerPrefs.GetInt("Language"));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator ShowNextBtn(float FadeTime)
    {
        yield return new WaitForSeconds(FadeTime);
        Touch_Image.GetComponent<ObjectControl>().FadeIn(Touch_Image, FadeTime);
        Btn_Next.SetActive(true);
    }

    public void TapNextBtn()
    {
        Btn_Next.SetActive(false);
        ChangeScene("Menu");
    }

    /// <summary>
    /// Sets both the live global Lang and the stored Language so the choice persists. 0 keeps
    /// Japanese in colour, 1 English, and any other value Chinese. The chosen button gets grayscale
    /// amount 0 and the others 1, and ChangeImage.Start re-runs so the title image is set again.
    /// </summary>
    public void TapSelectLanguageBtn(int lang = 0)
    {
        GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>().Lang = lang;
        PlayerPrefs.SetInt("Language", lang);
        if (lang == 0)
        {
            Btn_Japanese.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0f;
            Btn_English.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1f;
            Btn_CN.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1f;
            Title_Image.GetComponent<ChangeImage>().Start();
            Debug.Log("Lang = Japanese");
        }
        else if (lang == 1)
        {
            Btn_Japanese.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1f;
            Btn_English.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0f;
            Btn_CN.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1f;
            Title_Image.GetComponent<ChangeImage>().Start();
            Debug.Log("Lang = English");
        }
        else
        {
            Btn_Japanese.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1f;
            Btn_English.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1f;
            Btn_CN.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0f;
            Title_Image.GetComponent<ChangeImage>().Start();
            Debug.Log("Lang = CN");
        }
    }
}
