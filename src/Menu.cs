/*
 * Runs the title menu's buttons and panels. Each public handler either fades a panel in or out
 * through ObjectControl, fills a panel's texts from PlayerPrefs, or writes choices into the
 * _GLOBAL component and then calls ChangeScene. Start runs once per scene load. It shows the notes
 * panel when the saved app version differs from the current one, then saves the current version.
 * The two stats panels share ViewKOs and the same Text fields, and they hide the mode buttons of
 * the panel that opened them. TapCloseBtn closes one view per tap in a fixed order and brings
 * those buttons back. Online actions go to the MyNetworkManager component that Start finds by tag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class Menu : MySceneManager 
{
	public GameObject ViewLocal;
	public GameObject ViewStory;
	public GameObject ViewToDo;
	public GameObject ViewOnLine;
	public GameObject ViewCregit;
	/// <summary>
	/// Notes panel opened by TapNTBtn, both from its button and from Start after a version change.
	/// </summary>
	public GameObject ViewNT;
	public GameObject TurningPageNT;
	public GameObject TurningPage;
	public GameObject ViewSetting;
	public GameObject Btn_CPU;
	public GameObject Btn_Endless;
	public GameObject Btn_CreateRoom;
	public GameObject Btn_SearchRoom;
	public GameObject Btn_RandomMatch;
	public GameObject Btn_KOs;
	/// <summary>
	/// Stats panel shared by TapKOsBtn and TapKOsLocalBtn. Its sprite is picked from entry 0
	/// (online) or entry 1 (local) of ChangeImage.DefaultImageList, indexed by _GLOBAL.Lang.
	/// </summary>
	public GameObject ViewKOs;
	public GameObject Btn_KOsLocal;
	public InputField TextUserName;
	/// <summary>
	/// TextGames, TextGames2, TextMax and TextUseC01..08 are written by both stats handlers.
	/// Whichever opened ViewKOs last decides what they show.
	/// </summary>
	public Text TextGames;
	public Text TextGames2;
	public Text TextMax;
	public Text TextUseC01;
	public Text TextUseC02;
	public Text TextUseC03;
	public Text TextUseC04;
	public Text TextUseC05;
	public Text TextUseC06;
	public Text TextUseC07;
	public Text TextUseC08;
	/// <summary>
	/// Start replaces whatever is set here with the object tagged NetworkManager.
	/// </summary>
	public GameObject NetworkManager;
	public InputField RoomNameInput;
	public GameObject Btn_Story_02;
	public GameObject Btn_Story_03;
	public GameObject Btn_Story_04;
	public GameObject Btn_Story_05;
	public GameObject Btn_Story_06;
	public GameObject Btn_Story_07;
	public Text verText;
	public GameObject Btn_Quit;
	[SerializeField]
	public List<GameObject> Btn_BGMVolume;
	[SerializeField]
	public List<GameObject> Btn_SEVolume;
	/// <summary>
	/// Its AudioSource volume follows the sound-effect setting.
	/// </summary>
	public GameObject BtnAudioSource;
	void Start () 
	{
		CreateGLOBAL();

		// StrongNewGame is cleared every time the menu scene starts.
		_GLOBAL.GetComponent<_GLOBAL>().StrongNewGame = false;
		// 新しいバージョンだったらNTを表示
		if(PlayerPrefs.GetString("Appver") != Application.version)
		{
			TapNTBtn();
		}
		// Saved only after the comparison above. Writing it first would make the check never fire.
		PlayerPrefs.SetString("Appver",Application.version);

		// Looked up here because the online handlers and TapCloseBtn all reach MyNetworkManager
		// through this field.
		NetworkManager = GameObject.FindGameObjectWithTag("NetworkManager");

		verText.text = "ver" + Application.version	+ "     UID:" + PlayerPrefs.GetString("UID");

		// Device 3 (PC) is the only value that shows the quit button. The share and ranking code
		// treats 0 and 1 (iOS, Android) alike, 2 as WebGL and anything else (PC) apart.
		if(_GLOBAL.GetComponent<_GLOBAL>().Device == 3)
		{
			Btn_Quit.SetActive(true);
		}
	}
	

	public void TapNTBtn()
	{
		// Calls TurningPage.Start directly, before the fade-in.
		TurningPageNT.GetComponent<TurningPage>().Start();
		ViewNT.GetComponent<ObjectControl> ().FadeIn (ViewNT, 0.1f);
	}

	public void TapSettingBtn()
	{
		ViewSetting.GetComponent<ObjectControl> ().FadeIn (ViewSetting, 0.1f);

		// Both current volumes are passed, so both button rows are refreshed each time settings
		// open.
		VolumeBtnChange(_GLOBAL.GetComponent<_GLOBAL>().MaxVolume,_GLOBAL.GetComponent<_GLOBAL>().MaxVolumeSE);
	}

	/// <summary>
	/// vol is in tenths, so vol 6 gives 0.6f. The value goes into _GLOBAL.MaxVolume, into
	/// PlayerPrefs and onto _GLOBAL's AudioSource right away. Passing -1 for SE leaves the SE
	/// button row as it was.
	/// </summary>
	public void ChangeVolumeBGM(int vol)
	{
		// Dividing by 10.0f makes this float division: vol 5 gives 0.5, not the integer result 0.
		float volf = vol/10.0f;
		_GLOBAL.GetComponent<_GLOBAL>().MaxVolume = volf;
		PlayerPrefs.SetFloat("VolumeBGM" , volf);
		_GLOBAL.GetComponent<AudioSource>().volume = volf;
		VolumeBtnChange(volf,-1);
	}

	public void ChangeVolumeSE(int vol)
	{
		// Same tenths scale as BGM. The volume is applied to BtnAudioSource rather than to
		// _GLOBAL's AudioSource.
		float volf = vol/10.0f;
		_GLOBAL.GetComponent<_GLOBAL>().MaxVolumeSE = volf;
		PlayerPrefs.SetFloat("VolumeSE" , volf);
		BtnAudioSource.GetComponent<AudioSource>().volume = volf;
		VolumeBtnChange(-1,volf);
	}

	/// <summary>
	/// -1 means skip that row. For the other row, all six buttons are greyed, then the grey is
	/// cleared on the one matching 0.0, 0.2, up to 1.0. A value matching none of these, such as 0.5
	/// from vol 5, leaves all six grey.
	/// </summary>
	void VolumeBtnChange(float BGMvolume,float SEvolume) 
	{
		if(BGMvolume != -1)
		{
			Btn_BGMVolume[0].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_BGMVolume[1].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_BGMVolume[2].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_BGMVolume[3].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_BGMVolume[4].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_BGMVolume[5].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			// Exact float equality. It matches values built as vol/10.0f with an even vol, because
			// that division rounds to the same float as the literal.
			if(BGMvolume == 0.0f)
			{
				Btn_BGMVolume[0].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(BGMvolume == 0.2f)
			{
				Btn_BGMVolume[1].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(BGMvolume == 0.4f)
			{
				Btn_BGMVolume[2].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(BGMvolume == 0.6f)
			{
				Btn_BGMVolume[3].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(BGMvolume == 0.8f)
			{
				Btn_BGMVolume[4].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(BGMvolume == 1.0f)
			{
				Btn_BGMVolume[5].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
		}

		if(SEvolume != -1)
		{
			Btn_SEVolume[0].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_SEVolume[1].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_SEVolume[2].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_SEVolume[3].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_SEVolume[4].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			Btn_SEVolume[5].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
			if(SEvolume == 0.0f)
			{
				Btn_SEVolume[0].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(SEvolume == 0.2f)
			{
				Btn_SEVolume[1].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(SEvolume == 0.4f)
			{
				Btn_SEVolume[2].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(SEvolume == 0.6f)
			{
				Btn_SEVolume[3].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(SEvolume == 0.8f)
			{
				Btn_SEVolume[4].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
			else if(SEvolume == 1.0f)
			{
				Btn_SEVolume[5].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0.0f;
			}
		}
	}

	public void TapToDoBtn()
	{
		TurningPage.GetComponent<TurningPage>().Start();
		ViewToDo.GetComponent<ObjectControl> ().FadeIn (ViewToDo, 0.1f);
	}


	/// <summary>
	/// Story n unlocks at CountStory &gt;= 2n-1: story 2 at 3, story 3 at 5, up to story 7 at 13.
	/// This method only disables buttons and never re-enables them.
	/// </summary>
	public void TapStoryBtn()
	{
		// 解放する数
		int countStory = PlayerPrefs.GetInt("CountStory",0);
		// 解放されてない場合はボタンを無効化して切り替え
		if(countStory < 13)
		{
			// Each check is separate rather than else-if, so every locked story gets greyed. For
			// example, countStory 6 greys stories 7, 6, 5 and 4 and leaves 2 and 3 usable.
			ChangeBtnImage(Btn_Story_07);
		}
		if(countStory < 11)
		{
			ChangeBtnImage(Btn_Story_06);
		}
		if(countStory < 9)
		{
			ChangeBtnImage(Btn_Story_05);
		}
		if(countStory < 7)
		{
			ChangeBtnImage(Btn_Story_04);
		}
		if(countStory < 5)
		{
			ChangeBtnImage(Btn_Story_03);
		}
		if(countStory < 3)
		{
			ChangeBtnImage(Btn_Story_02);
		}

		// The view fades in after the buttons are updated, so locked ones already appear grey.
		ViewStory.GetComponent<ObjectControl> ().FadeIn (ViewStory, 0.1f);
	}

	/// <summary>
	///  ボタンの画像変化
	///  有効をfalse
	///  グレースケール
	/// </summary>
	/// <param name="Btn">対象のボタン</param>
	void ChangeBtnImage(GameObject Btn)
	{
		// Disabling only the Button component keeps the object visible but stops it taking taps.
		Btn.GetComponent<Button>().enabled = false;
		Btn.GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1.0f;
	}


	/// <summary>
	/// Writes PlayerSide 1, the chosen StoryID and GameMode 1 into _GLOBAL before loading the Story
	/// scene. The local-game and book handlers set StoryID to -1 instead.
	/// </summary>
	public void TapStorySelectBtn(int SID)
	{
		_GLOBAL.GetComponent<_GLOBAL>().PlayerSide = 1;
		_GLOBAL.GetComponent<_GLOBAL>().StoryID = SID;
		_GLOBAL.GetComponent<_GLOBAL>().GameMode = 1;
		ChangeScene("Story");
	}
	
	public void TapLocalBtn()
	{
		ViewLocal.GetComponent<ObjectControl> ().FadeIn (ViewLocal, 0.1f);
	}

	public void TapKOsLocalBtn()
	{
		// These buttons are hidden while the local stats show. TapCloseBtn brings them back when
		// ViewOnLine is inactive.
		Btn_CPU.SetActive(false);
		Btn_Endless.SetActive(false);
		Btn_KOsLocal.SetActive(false);
		ViewKOs.GetComponent<SpriteRenderer>().sprite = ViewKOs.GetComponent<ChangeImage>().DefaultImageList[1].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];

		// countGames is wins + losses + draws. countGamesAll also adds CountBT_End. For example, 3
		// wins, 1 loss, 0 draws and CountBT_End 4 give countGames 4 and countGamesAll 8.
		int countGames = PlayerPrefs.GetInt("L_WinGame") + PlayerPrefs.GetInt("L_LoseGame") + PlayerPrefs.GetInt("L_DrawGame");
		int countGamesAll = PlayerPrefs.GetInt("L_WinGame") + PlayerPrefs.GetInt("L_LoseGame") + PlayerPrefs.GetInt("L_DrawGame") + PlayerPrefs.GetInt("CountBT_End");
		TextUserName.text = PlayerPrefs.GetString("UserName");

		// With no games of any kind, fixed zero strings are used and none of the divisions below
		// run.
		if(countGamesAll <= 0)
		{
			if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
			{
				TextGames.text = "0試合（勝率：0%）";
				TextGames2.text = "（0勝　0敗　0引分）";
				TextMax.text = "最高で　0連鎖した　0体倒した";
			}
			else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1)
			{
				TextGames.text = "0 games（Win Percentage：0.0%）";
				TextGames2.text = "（Win : 0  Lose : 0  Draw : 0）";
				TextMax.text = "MaxChain 0  MaxK.O 0";
			}
			else
			{
				TextGames.text = "0 游戏（胜率：0.0％）";
				TextGames2.text = "（0胜利  0败  0平局）";
				TextMax.text = "MaxChain 0  MaxK.O 0";
			}
			TextUseC01.text = "0.0%";
			TextUseC02.text = "0.0%";
			TextUseC03.text = "0.0%";
			TextUseC04.text = "0.0%";
			TextUseC05.text = "0.0%";
			TextUseC06.text = "0.0%";
			TextUseC07.text = "0.0%";
			TextUseC08.text = "0.0%";
		}
		else
		{
			if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
			{
				// countGames can be 0 while countGamesAll is above 0, when only CountBT_End games
				// exist. The zero texts are shown, but TextMax is still overwritten just after
				// with the stored maxima.
				if(countGames <= 0)
				{
					TextGames.text = "0試合（勝率：0%）";
					TextGames2.text = "（0勝　0敗　0引分）";
					TextMax.text = "最高で　0連鎖した　0体倒した";
				}
				else
				{
					// Multiplying by 100.0f makes this float division, and N1 keeps one decimal.
					// With 3 wins in 4 games this reads 75.0%.
					TextGames.text = countGames + "試合（勝率：" + (PlayerPrefs.GetInt("L_WinGame") * 100.0f / countGames).ToString ("N1") + "%）";
					TextGames2.text = "（" + PlayerPrefs.GetInt("L_WinGame") + "勝　" + PlayerPrefs.GetInt("L_LoseGame") + "敗　" + PlayerPrefs.GetInt("L_DrawGame") + "引分）";
				}
				TextMax.text = "最高で　" + PlayerPrefs.GetInt("MaxChain_End") + "連鎖した　" + PlayerPrefs.GetInt("CountUnit_End") + "体倒した";

			}
			else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1)
			{
				if(countGames <= 0)
				{
					TextGames.text = "0 games（Win Percentage：0.0%）";
					TextGames2.text = "（Win : 0  Lose : 0  Draw : 0）";
					TextMax.text = "MaxChain 0  MaxK.O 0";
				}
				else
				{
					TextGames.text = countGames + " games（Win Percentage：" + (PlayerPrefs.GetInt("L_WinGame") * 100.0f / countGames).ToString ("N1") + "%）";
					TextGames2.text = "（Win : " + PlayerPrefs.GetInt("L_WinGame") + "  Lose : " + PlayerPrefs.GetInt("L_LoseGame") + "  Draw : " + PlayerPrefs.GetInt("L_DrawGame") + "）";
				}
				TextMax.text = "MaxChain " + PlayerPrefs.GetInt("MaxChain_End") + "  MaxK.O " + PlayerPrefs.GetInt("CountUnit_End");

			}
			else
			{
				if(countGames <= 0)
				{
					TextGames.text = "0 游戏（胜率：0.0％）";
					TextGames2.text = "（0胜利  0败  0平局）";
					TextMax.text = "MaxChain 0  MaxK.O 0";
				}
				else
				{
					TextGames.text = countGames + " 游戏（胜率：" + (PlayerPrefs.GetInt("L_WinGame") * 100.0f / countGames).ToString ("N1") + "%）";
					TextGames2.text = "（" + PlayerPrefs.GetInt("L_WinGame") + "胜利  " + PlayerPrefs.GetInt("L_LoseGame") + "败  " + PlayerPrefs.GetInt("L_DrawGame") + "平局）";
				}
				TextMax.text = "MaxChain " + PlayerPrefs.GetInt("MaxChain_End") + "  MaxK.O " + PlayerPrefs.GetInt("CountUnit_End");

			}

			// Usage shares are divided by countGamesAll, so CountBT_End games count too.
			// Continuing the example, UseC01 at 2 over 8 shows 25.0%.
			TextUseC01.text = (PlayerPrefs.GetInt("L_UseC01") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC02.text = (PlayerPrefs.GetInt("L_UseC02") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC03.text = (PlayerPrefs.GetInt("L_UseC03") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC04.text = (PlayerPrefs.GetInt("L_UseC04") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC05.text = (PlayerPrefs.GetInt("L_UseC05") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC06.text = (PlayerPrefs.GetInt("L_UseC06") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC07.text = (PlayerPrefs.GetInt("L_UseC07") * 100.0f / countGamesAll).ToString ("N1") + "%";
			TextUseC08.text = (PlayerPrefs.GetInt("L_UseC08") * 100.0f / countGamesAll).ToString ("N1") + "%";
		}
		ViewKOs.GetComponent<ObjectControl> ().FadeIn (ViewKOs, 0.1f);
	}

	public void TapOnlineBtn()
	{
		// Brings back the online buttons that TapKOsBtn may have hidden.
		Btn_RandomMatch.SetActive(true);
		Btn_CreateRoom.SetActive(true);
		Btn_SearchRoom.SetActive(true);
		ViewOnLine.GetComponent<ObjectControl> ().FadeIn (ViewOnLine, 0.1f);
	}

	/// <summary>
	/// Online counterpart of TapKOsLocalBtn. It reads keys without the L_ prefix and uses sprite
	/// entry 0. Its usage shares are divided by countGames alone, with no extra counter added.
	/// </summary>
	public void TapKOsBtn()
	{
		Btn_RandomMatch.SetActive(false);
		Btn_CreateRoom.SetActive(false);
		Btn_SearchRoom.SetActive(false);
		Btn_KOs.SetActive(false);
		ViewKOs.GetComponent<SpriteRenderer>().sprite = ViewKOs.GetComponent<ChangeImage>().DefaultImageList[0].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
		int countGames = PlayerPrefs.GetInt("WinGame") + PlayerPrefs.GetInt("LoseGame") + PlayerPrefs.GetInt("DrawGame");
		TextUserName.text = PlayerPrefs.GetString("UserName");

		// Every division below uses countGames, so this zero branch alone guards them all.
		if(countGames <= 0)
		{
			if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
			{
				TextGames.text = "0試合（勝率：0%）";
				TextGames2.text = "（0勝　0敗　0引分）";
				TextMax.text = "0連勝　0連鎖";
			}
			else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1)
			{
				TextGames.text = "0 games（Win Percentage：0.0%）";
				TextGames2.text = "（Win : 0  Lose : 0  Draw : 0）";
				TextMax.text = "Winning streak 0  Chain 0";
			}
			else
			{
				TextGames.text = "0 游戏（胜率：0.0％）";
				TextGames2.text = "（0胜利  0败  0平局）";
				TextMax.text = "连胜：0  Chain：0";
			}
			TextUseC01.text = "0.0%";
			TextUseC02.text = "0.0%";
			TextUseC03.text = "0.0%";
			TextUseC04.text = "0.0%";
			TextUseC05.text = "0.0%";
			TextUseC06.text = "0.0%";
			TextUseC07.text = "0.0%";
			TextUseC08.text = "0.0%";
		}
		else
		{

			if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
			{
				TextGames.text = countGames + "試合（勝率：" + (PlayerPrefs.GetInt("WinGame") * 100.0f / countGames).ToString ("N1") + "%）";
				TextGames2.text = "（" + PlayerPrefs.GetInt("WinGame") + "勝　" + PlayerPrefs.GetInt("LoseGame") + "敗　" + PlayerPrefs.GetInt("DrawGame") + "引分）";
				// TextMax here shows the longest win streak and the best chain, not the kill count
				// shown on the local panel.
				TextMax.text = PlayerPrefs.GetInt("MaxWin") + "連勝　" + PlayerPrefs.GetInt("MaxChain") + "連鎖";
			}
			else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1)
			{
				TextGames.text = countGames + " games（Win Percentage：" + (PlayerPrefs.GetInt("WinGame") * 100.0f / countGames).ToString ("N1") + "%）";
				TextGames2.text = "（Win : " + PlayerPrefs.GetInt("WinGame") + "  Lose : " + PlayerPrefs.GetInt("LoseGame") + "  Draw : " + PlayerPrefs.GetInt("DrawGame") + "）";
				TextMax.text = "Winning streak " + PlayerPrefs.GetInt("MaxWin") + "  Chain " + PlayerPrefs.GetInt("MaxChain");
			}
			else
			{
				TextGames.text = countGames + " 游戏（胜率：" + (PlayerPrefs.GetInt("WinGame") * 100.0f / countGames).ToString ("N1") + "%）";
				TextGames2.text = "（" + PlayerPrefs.GetInt("WinGame") + "胜利  " + PlayerPrefs.GetInt("LoseGame") + "败  " + PlayerPrefs.GetInt("DrawGame") + "平局）";
				TextMax.text = "连胜：" + PlayerPrefs.GetInt("MaxWin") + "  Chain：" + PlayerPrefs.GetInt("MaxChain");
			}

			// With 4 games and UseC01 at 1, this shows 25.0%.
			TextUseC01.text = (PlayerPrefs.GetInt("UseC01") * 100.0f / countGames).ToString("N1") + "%";
			TextUseC02.text = (PlayerPrefs.GetInt("UseC02") * 100.0f / countGames).ToString ("N1") + "%";
			TextUseC03.text = (PlayerPrefs.GetInt("UseC03") * 100.0f / countGames).ToString ("N1") + "%";
			TextUseC04.text = (PlayerPrefs.GetInt("UseC04") * 100.0f / countGames).ToString ("N1") + "%";
			TextUseC05.text = (PlayerPrefs.GetInt("UseC05") * 100.0f / countGames).ToString ("N1") + "%";
			TextUseC06.text = (PlayerPrefs.GetInt("UseC06") * 100.0f / countGames).ToString ("N1") + "%";
			TextUseC07.text = (PlayerPrefs.GetInt("UseC07") * 100.0f / countGames).ToString ("N1") + "%";
			TextUseC08.text = (PlayerPrefs.GetInt("UseC08") * 100.0f / countGames).ToString ("N1") + "%";
		}
		ViewKOs.GetComponent<ObjectControl> ().FadeIn (ViewKOs, 0.1f);
	}



	public void OnChangeUserName()
	{
		// The name is saved locally before Update_user_basic is called.
		PlayerPrefs.SetString("UserName",TextUserName.text);
		_GLOBAL.GetComponent<ServerDB>().Update_user_basic(false);
	}
	
	public void RandomMatch()
	{
		// Matchmaking is left to MyNetworkManager. These three handlers only forward the tap.
		NetworkManager.GetComponent<MyNetworkManager>().RandomMatch();
	}

	public void CreateRoom()
	{
		NetworkManager.GetComponent<MyNetworkManager>().CreateNameRoom();
	}

	public void SearchRoom()
	{
		NetworkManager.GetComponent<MyNetworkManager>().SearchNameRoom();
	}

	public void ChangeRoomName()
	{
		// CreateRoom and SearchRoom pass no name, so the typed room name reaches MyNetworkManager
		// only through this field.
		NetworkManager.GetComponent<MyNetworkManager>().NowRoomName = RoomNameInput.text;
	}

	public void TapBookBtn()
	{
		// StoryID -1 is set before the Book scene loads, the same value the local-game handler
		// uses.
		_GLOBAL.GetComponent<_GLOBAL>().StoryID = -1;
		ChangeScene("Book");
	}

	
	public void TapCregitBtn()
	{
		ViewCregit.GetComponent<ObjectControl> ().FadeIn (ViewCregit, 0.1f);
	}


	public void TapShareBtn()
	{
		// GLOBALオブジェクトを取得
		GameObject _g = GameObject.FindGameObjectWithTag ("_GLOBAL");

		// 文章を設定
		string url;
		// All three strings are assigned in every Lang branch, so each Device branch below can use
		// them. Any Lang other than 0 or 1 takes the third set.
		string text;
		string hashTag;
		// ラングに合わせてテキストを変更
		if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
		{
			url = "http://games.example/tsukumono/";
			text = "みんなもタワーディフェンス＆落ち物パズルのゲームでオンライン対戦しよう！";
			hashTag = "つくもの";
		}
		else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1)
		{
			url = "http://games.example/tsukumono/";
			text = "'Tower defense ＆ Falling puzzle' game 'Tsukumono'.";
			hashTag = "Tsukumono";
		}
		else
		{
			url = "http://games.example/tsukumono/";
			text = "与全国的玩家联网对战。塔防＆益智方块结合的新感觉游戏";
			hashTag = "付者";
		}
		//iOS・Android
		if(_g.GetComponent<_GLOBAL>().Device == 0 || _g.GetComponent<_GLOBAL>().Device == 1)
		{
			//Twitterに渡す文書
			string TwitterURL = "https://twitter.com/intent/tweet?text="
				                    + WWW.EscapeURL(text)
				                    + "&url=" + WWW.EscapeURL(url)			// アプリのURL
				                    + "&hashtags=" + WWW.EscapeURL(hashTag);
			//Twitterに渡す
			Application.OpenURL(TwitterURL);

		}
		//WebGL
		else if(_g.GetComponent<_GLOBAL>().Device == 2)
		{
			//Twitterに渡す文書
			string TwitterURL = "https://twitter.com/intent/tweet?text="
				+ WWW.EscapeURL(text)
				+ "&url=" + WWW.EscapeURL(url)			// アプリのURL
				+ "&hashtags=" + WWW.EscapeURL(hashTag);

			// On WebGL the tab is opened through browser JavaScript, so the escaped URL keeps the
			// text's quotes out of the script.
			Application.ExternalEval(string.Format("window.open('{0}','_blank')", TwitterURL));

		}
		//PC
		else
		{
			url = "http://games.example/tsukumono/";
			//Twitterに渡す文書
			string TwitterURL = "https://twitter.com/intent/tweet?text="
				             + text
				             + "&url=" + url			// アプリのURL
				             + "&hashtags=" + hashTag;
			//Twitterに渡す
			Application.OpenURL(TwitterURL);
		}
	}
	
	/// <summary>
	/// Only the first active view in this order is closed on each tap. ViewKOs opens over ViewLocal
	/// or ViewOnLine, which stay active, so checking it before them closes the stats panel first
	/// and leaves its parent open.
	/// </summary>
	public void TapCloseBtn()
	{
		// 表示中のビューを非表示
		if(ViewToDo.activeSelf)
			ViewToDo.GetComponent<ObjectControl> ().FadeOut (ViewToDo, 0.1f);
		else if(ViewKOs.activeSelf)
		{
			ViewKOs.GetComponent<ObjectControl> ().FadeOut (ViewKOs, 0.1f);
			// If ViewOnLine is still active, the stats came from TapKOsBtn, so the online buttons
			// are restored. Otherwise the local mode buttons that TapKOsLocalBtn hid come back.
			if(ViewOnLine.activeSelf)
			{
				Btn_RandomMatch.SetActive(true);
				Btn_CreateRoom.SetActive(true);
				Btn_SearchRoom.SetActive(true);
				Btn_KOs.SetActive(true);
			}
			else
			{
				Btn_CPU.SetActive(true);
				Btn_Endless.SetActive(true);
				Btn_KOsLocal.SetActive(true);
			}
		}
		else if(ViewNT.activeSelf)
			ViewNT.GetComponent<ObjectControl> ().FadeOut (ViewNT, 0.1f);
		else if(ViewLocal.activeSelf)
			ViewLocal.GetComponent<ObjectControl> ().FadeOut (ViewLocal, 0.1f);
		else if(ViewStory.activeSelf)
			ViewStory.GetComponent<ObjectControl> ().FadeOut (ViewStory, 0.1f);
		else if(ViewOnLine.activeSelf)
		{
			// Matchmaking is stopped before the online panel fades out.
			NetworkManager.GetComponent<MyNetworkManager>().MatchMakerStop();
			ViewOnLine.GetComponent<ObjectControl> ().FadeOut (ViewOnLine, 0.1f);
		}
		else if(ViewCregit.activeSelf)
			ViewCregit.GetComponent<ObjectControl> ().FadeOut (ViewCregit, 0.1f);
		else if(ViewSetting.activeSelf)
			ViewSetting.GetComponent<ObjectControl> ().FadeOut (ViewSetting, 0.1f);
		
	}

	/// <summary>
	/// mode defaults to 1 and goes into GameMode. StoryID -1 separates a local game from a story
	/// one, which TapStorySelectBtn sets.
	/// </summary>
	public void TapLocalGameBtn(int mode = 1)
	{
		_GLOBAL.GetComponent<_GLOBAL>().PlayerSide = 1;
		_GLOBAL.GetComponent<_GLOBAL>().StoryID = -1;
		_GLOBAL.GetComponent<_GLOBAL>().GameMode = mode;
		ChangeScene("AnySel");
	}

	/// <summary>
	/// The three addresses differ only in the lang query value, and any Lang above 1 uses 2.
	/// Devices 0, 1 and 3 open the page with Application.OpenURL, while WebGL opens it through
	/// ExternalEval the way TapShareBtn does.
	/// </summary>
	public void TapRankingBtn()
	{
		// GLOBALオブジェクトを取得
		GameObject _g = GameObject.FindGameObjectWithTag ("_GLOBAL");

		// 文章を設定
		string url;
			
		// ラングに合わせてテキストを変更
		if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 0)
		{
			url = "http://games.example/tsukumono/ranking/index.php?sort=1&lang=0";
		}
		else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1)
		{
			url = "http://games.example/tsukumono/ranking/index.php?sort=1&lang=1";
		}
		else
		{
			url = "http://games.example/tsukumono/ranking/index.php?sort=1&lang=2";
		}

		//iOS・Android
		if(_g.GetComponent<_GLOBAL>().Device == 0 || _g.GetComponent<_GLOBAL>().Device == 1)
		{
			Application.OpenURL(url);
		}
		//WebGL
		else if(_g.GetComponent<_GLOBAL>().Device == 2)
		{
			Application.ExternalEval(string.Format("window.open('{0}','_blank')", url));
		}
		//PC
		else
		{
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Wired to Btn_Quit, which Start shows only when Device is 3.
	/// </summary>
	public void QuitGame()
	{
		Application.Quit();
	}
}
