/*
 * Holds settings and match state that last across scenes, and fades the background music. Awake
 * keeps the object alive across loads, maps the platform to Device, and loads language, volumes
 * and LoseCount from PlayerPrefs, with the inspector values as fallbacks. Both BGM fades share one
 * coroutine, so a new fade replaces a running one. Steam achievements are set only on PC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// The persistent game state shared by every scene; lives on the object tagged _GLOBAL with
/// ServerDB and the BGM AudioSource.
/// </summary>
public class _GLOBAL : MonoBehaviour
{
    //! 言語 0:日本語 1:英語 2:中国語
    public int Lang;
    //! デバイス 0:iOS 1:Android 2:WebGL 3:PC
    public int Device;
    //! BGM・SEの音量
    public float MaxVolume = 1f;
    public float MaxVolumeSE = 1f;
    public float LoseCount;
    //! オンライン対戦中か
    public bool OnLine;
    public OnLineControler OLC;
    /// <summary>
    /// Both are reset to 0 by OnLineStart and BattleOLCSet; CharaSelect counts confirmed characters
    /// on the server.
    /// </summary>
    public int BattleReady;
    public int CharaSelect;
    public bool StrongNewGame;
    //! 選択中のステージと再生中のBGM
    public GameObject SelectStage;
    public AudioClip NowAudio;
    //! ストーリー番号（-1:ストーリー以外）
    public int StoryID = -1;
    /// <summary>
    /// 1 by default and for the online host; the online joiner sets -1.
    /// </summary>
    public int PlayerSide = 1;
    //! 1:CPU対戦 2:エンドレス
    public int GameMode = 1;
    public int CPULv = 2;
    public GameObject Player01Chara;
    public GameObject Player02Chara;
    public bool FlgRandomP01;
    public bool FlgRandomP02;
    public bool FlgRandomStage;
    public List<GameObject> UnitList = new List<GameObject>();
    //! 自動で落ちるまでの時間（0以下は自動なし）
    public float AutoSummonTime;

    //! BGMのフェード
    private IEnumerator BGMFade;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Device = 0;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Device = 1;
        }
        else if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Device = 2;
        }
        else
        {
            // Every platform not listed, the editor included, counts as PC (3).
            Device = 3;
        }
        Lang = PlayerPrefs.GetInt("Language", Lang);
        MaxVolume = PlayerPrefs.GetFloat("VolumeBGM", MaxVolume);
        MaxVolumeSE = PlayerPrefs.GetFloat("VolumeSE", MaxVolumeSE);
        LoseCount = PlayerPrefs.GetFloat("LoseCount", LoseCount);
    }

    //! 次のBGMが今と違えば今のBGMをフェードアウト
    public void BGMFadeOut(AudioClip NextBGM, float FadeTime)
    {
        if (IsSameBGM(NextBGM))
        {
            return;
        }
        // Only fades the volume to 0; the clip keeps playing until BGMFadeIn swaps it.
        StartFade(0f, FadeTime);
    }

    //! 次のBGMが今と違えば切り替えてフェードイン
    public void BGMFadeIn(AudioClip NextBGM, float FadeTime)
    {
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        if (!IsSameBGM(NextBGM))
        {
            NowAudio = NextBGM;
            audioSource.clip = NextBGM;
            audioSource.volume = 0f;
            audioSource.Play();
        }
        // With the same clip, the volume fades back to MaxVolume from its current level, so a fade
        // out followed by a fade in with one clip restores full volume.
        StartFade(MaxVolume, FadeTime);
    }

    //! 空のクリップは「そのまま」の意味
    private bool IsSameBGM(AudioClip NextBGM)
    {
        // A null or nameless clip means keep the current music; otherwise clips are matched by
        // name, so two clips with the same name count as the same.
        return NextBGM == null || NextBGM.name == string.Empty || (NowAudio != null && NowAudio.name == NextBGM.name);
    }

    private void StartFade(float Volume, float FadeTime)
    {
        if (BGMFade != null)
        {
            StopCoroutine(BGMFade);
        }
        BGMFade = IEBGMFade(Volume, FadeTime);
        StartCoroutine(BGMFade);
    }

    private IEnumerator IEBGMFade(float Volume, float FadeTime)
    {
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        float StartVolume = audioSource.volume;
        for (float t = 0f; t < FadeTime; t += Time.deltaTime)
        {
            // Linear: a fade from 0 to a MaxVolume of 1 over 2 s gives volume 0.5 at t = 1.
            audioSource.volume = StartVolume + (Volume - StartVolume) * t / FadeTime;
            yield return null;
        }
        audioSource.volume = Volume;
    }

    //! 実績解除（PCのみ）
    public void SetSteamAchievement(string ID, string Name)
    {
        if (Device == 3)
        {
            SteamUserStats.SetAchievement(ID);
            SteamUserStats.StoreStats();
        }
    }
}
