/*
 * Runs a two-screen pre-battle flow: first a character pick, then a stage pick, with each choice
 * stored on the shared _GLOBAL component for the battle scene to read. Start clears both player
 * picks, chooses which player is picking from PlayerSide, and selects DefaultChara through
 * TapCThumbnail. TapNextBtn and TapBackBtn move between the player-one pick, the player-two pick
 * and the stage screen. UpdateSList rebuilds the stage strip and preview whenever SIndex changes.
 * A random pick is stored only as a flag and becomes a real character or stage when the battle
 * starts; when OLC is non-null, each pick is also sent to the OnLineControler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnySel : MySceneManager
{
    //ビューCharacterSelect
    public GameObject ViewCharacterSelect;
    
    public GameObject ViewStageSelect;
	
	public GameObject textPrefab;

	/// <summary>
	/// Number of thumbnails in the stage strip: one for the stage before SIndex, plus ListCount-1
	/// starting at SIndex.
	/// </summary>
	public int ListCount = 4;
	
    public GameObject CharaList;
    private List<GameObject> CList;
	public GameObject CSelectList;
	public GameObject Character;
    GameObject ViewCharacter;
	public GameObject P01CharaType;
	public GameObject P01Random;
	public GameObject Character02;
	GameObject ViewCharacter02;
	public GameObject P02CharaType;
	public GameObject P02Random;
	/// <summary>
	/// 1 while player one is picking and 2 while player two is; TapCThumbnail uses it to choose
	/// which preview, type icon and _GLOBAL slot to write.
	/// </summary>
	int FlgChara = 1;
	public GameObject EndlessChara;
	public Text HintText;
	
	public ScrollRect ScrollRect2;
    public GameObject StageList;
    private List<GameObject> SList;
	/// <summary>
	/// SCount is cached from SList.Count in Start. SIndex is the position in SList of the stage
	/// shown, and the Prev/Next buttons wrap it at both ends.
	/// </summary>
	int SCount = 0;
	public int SIndex = 0;

	public GameObject Btn_NextStage;
	public GameObject content2;
    public GameObject Stage;
    GameObject ViewStage;
	[SerializeField]
    public List<GameObject> UnitList = new List<GameObject>();
	public GameObject SelectChara;
	GameObject ViewSelectChara;
	public GameObject SCharaRandom;
	public GameObject DefaultChara;
	/// <summary>
	/// The last thumbnail tapped for each player; TapBackBtn taps it again to restore that player's
	/// highlight and preview.
	/// </summary>
	GameObject LastTapCList01;
	GameObject LastTapCList02;
	[SerializeField]
    public List<GameObject> CPULv = new List<GameObject>();
	public GameObject CPULvView;
	//オンライン用
	public OnLineControler OLC;
	MyNetworkManager MNM;
	public GameObject Btn_Next;
	public GameObject Btn_OK;
	public GameObject Btn_Back;
	
    void Start()
    {
		CreateGLOBAL();

			// Online, this swaps Back/Next for OK and copies the networked picks; the character
			// picks it copies are set back to null a few steps below.
			if(_GLOBAL.GetComponent<_GLOBAL>().OnLine){
				OLC = _GLOBAL.GetComponent<_GLOBAL>().OLC;
				MNM = OLC.MNM.GetComponent<MyNetworkManager>();
				Btn_Back.SetActive(false);
				Btn_Next.SetActive(false);
				Btn_OK.SetActive(true);
				SyncChara();
			}
		
		CList = CharaList.GetComponent<CharaList>().CharacterList;
		SList = StageList.GetComponent<StageList>().AllStageList;
		
		// Start shows SIndex 1, so index 0 appears only after stepping back. A stage whose
		// StageIndex is 0 is treated as the random stage when the battle starts.
		SIndex = 1;
		SCount = SList.Count;

		_GLOBAL.GetComponent<_GLOBAL>().Player01Chara = null;
		_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = null;

		// PlayerSide -1 means this side picks as player two, so FlgChara starts at 2 and player
		// two's type icon is set.
		if(_GLOBAL.GetComponent<_GLOBAL>().PlayerSide == -1){
			FlgChara = 2;
			HintText.text = "Player02 Select...";
			P02CharaType.GetComponent<SpriteRenderer>().sprite = P02CharaType.GetComponent<ChangeImage>().DefaultImageList[1].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
		}else{
			P01CharaType.GetComponent<SpriteRenderer>().sprite = P01CharaType.GetComponent<ChangeImage>().DefaultImageList[1].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
		}
		
		// Tapping DefaultChara in code sets the highlight, preview and _GLOBAL pick for whichever
		// player FlgChara names.
		LastTapCList01 = DefaultChara;
		TapCThumbnail(LastTapCList01);
		ChangeCPULv(_GLOBAL.GetComponent<_GLOBAL>().CPULv);
		
		// Endless mode fixes player two to EndlessChara, so player two never gets a random flag
		// and the CPU level panel is hidden.
		if(_GLOBAL.GetComponent<_GLOBAL>().GameMode == 2){
			_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = EndlessChara;
			_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP02 = false;
			CPULvView.SetActive(false);
		}
		if(_GLOBAL.GetComponent<_GLOBAL>().OnLine){
			CPULvView.SetActive(false);
		}
    }

	/// <summary>
	/// Each thumbnail's child Text holds an index into CList, or -1 for random, and int.Parse
	/// throws if it is not an integer. Every thumbnail in CSelectList is reset to its normal sprite
	/// before the tapped one gets its highlight sprite. A concrete pick destroys the old preview,
	/// instantiates the prefab, stores it in _GLOBAL and clears the random flag.
	/// </summary>
	public void TapCThumbnail(GameObject button){
		int i = int.Parse(button.GetComponentInChildren<Text>().text);
		
		if(i != -1){
			foreach (Transform child in CSelectList.transform) {
				if(int.Parse(child.GetComponentInChildren<Text>().text) != -1){
					child.gameObject.GetComponent<Image>().sprite = CList[int.Parse(child.GetComponentInChildren<Text>().text)].GetComponent<CharacterSet>().SThumbnail;
				}else{
					child.gameObject.GetComponent<Image>().sprite = child.gameObject.GetComponent<ChangeImage>().ImageList[0];
				}
			}
			button.GetComponent<Image>().sprite = CList[i].GetComponent<CharacterSet>().SThumbnail2;
			
			if(FlgChara == 1){
				if(ViewCharacter != null && ViewCharacter.GetComponent<Character>() != null){
					ViewCharacter.GetComponent<Character>().DestroyCharacter();
				}
				P01Random.SetActive(false);
				ViewCharacter = Instantiate(CList[i],Character.transform);
				
				// Live2D models are sorted through CubismRenderController. Any other prefab must
				// carry a SpriteRenderer, or the next line throws.
				if(ViewCharacter.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>() != null){
					ViewCharacter.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>().SortingLayer = "Main";
				}else{
					ViewCharacter.GetComponent<SpriteRenderer>().sortingLayerName = "Main";
				}

				_GLOBAL.GetComponent<_GLOBAL>().Player01Chara = null;
				_GLOBAL.GetComponent<_GLOBAL>().Player01Chara = CList[i];
				LastTapCList01 = button;
				
				Debug.Log(CList[i].GetComponent<CharacterSet>().AType);
				
				P01CharaType.GetComponent<SpriteRenderer>().sprite = P01CharaType.GetComponent<ChangeImage>().DefaultImageList[CList[i].GetComponent<CharacterSet>().AType].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
				
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP01 = false;
				
				// Online, the same CList index is sent so the other side can resolve the pick.
				if(OLC != null){
					OLC.SetChara01(i);
				}
				
			}else{
				if(ViewCharacter02 != null && ViewCharacter02.GetComponent<Character>() != null){
					ViewCharacter02.GetComponent<Character>().DestroyCharacter();
				}
				P02Random.SetActive(false);
				ViewCharacter02 = Instantiate(CList[i],Character02.transform);
			
				if(ViewCharacter02.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>() != null){
					ViewCharacter02.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>().SortingLayer = "Main";
				}else{
					ViewCharacter02.GetComponent<SpriteRenderer>().sortingLayerName = "Main";
				}
				_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = null;
				_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = CList[i];
				LastTapCList02 = button;
				
				P02CharaType.GetComponent<SpriteRenderer>().sprite = P02CharaType.GetComponent<ChangeImage>().DefaultImageList[CList[i].GetComponent<CharacterSet>().AType].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
				
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP02 = false;
				
				if(OLC != null){
					OLC.SetChara02(i);
				}
			}
		}else{
			// The random thumbnail removes the preview, shows the Random marker, leaves the
			// _GLOBAL pick null and sets the random flag. Online, an index is drawn here, and
			// TapNextBtn makes its own separate draw for _GLOBAL.
			foreach (Transform child in CSelectList.transform) {
				if(int.Parse(child.GetComponentInChildren<Text>().text) != -1){
					child.gameObject.GetComponent<Image>().sprite = CList[int.Parse(child.GetComponentInChildren<Text>().text)].GetComponent<CharacterSet>().SThumbnail;
				}else{
					child.gameObject.GetComponent<Image>().sprite = child.gameObject.GetComponent<ChangeImage>().ImageList[0];
				}
			}
			button.GetComponent<Image>().sprite = button.GetComponent<ChangeImage>().ImageList[1];
			if(FlgChara == 1){
				if(ViewCharacter != null && ViewCharacter.GetComponent<Character>() != null){
					ViewCharacter.GetComponent<Character>().DestroyCharacter();
				}
				
				P01Random.SetActive(true);
					
				_GLOBAL.GetComponent<_GLOBAL>().Player01Chara = null;
				LastTapCList01 = button;
				
				P01CharaType.GetComponent<SpriteRenderer>().sprite = P01CharaType.GetComponent<ChangeImage>().DefaultImageList[0].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
				
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP01 = true;
				
				if(OLC != null){
					OLC.SetChara01(Random.Range(0, CList.Count));
				}
				
			}else{
				if(ViewCharacter02 != null && ViewCharacter02.GetComponent<Character>() != null){
					ViewCharacter02.GetComponent<Character>().DestroyCharacter();
				}
				
				P02Random.SetActive(true);
				
				_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = null;
				
				LastTapCList02 = button;
				
				P02CharaType.GetComponent<SpriteRenderer>().sprite = P02CharaType.GetComponent<ChangeImage>().DefaultImageList[0].Lang[_GLOBAL.GetComponent<_GLOBAL>().Lang];
				
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP02 = true;
				
				if(OLC != null){
					OLC.SetChara02(Random.Range(0, CList.Count));
				}
			}
		}
	}

	/// <summary>
	/// The strip starts one stage before SIndex and wraps to the last stage at the start. Then
	/// ListCount-1 stages follow from SIndex, with the wrap subtracting SCount only once. With
	/// SCount 10, SIndex 9 and ListCount 4, the strip shows stages 8, 9, 0, 1.
	/// </summary>
	public void UpdateSList(bool FirstLoad = false){
		foreach (Transform child in content2.transform) {
			Destroy(child.gameObject);
		}

		int p = SIndex - 1;
		if(p < 0){
			p = SCount - 1;
		}
		
		GameObject _text = Instantiate ( textPrefab,content2.transform );
        _text.GetComponent<Image>().sprite = SList[p].GetComponent<StageSet>().SThumbnail;
		_text.transform.GetComponentInChildren<Text>().text = SList[p].GetComponent<StageSet>().StageIndex.ToString();
		// Each lambda captures its own thumbnail, so a tap passes that thumbnail to
		// ClickStageThumb.
		_text.transform.GetComponent<Button>().onClick.AddListener(()=>{ ClickStageThumb(_text);});
			
		for(int i = 0;i < ListCount -1 ;i++){
			int Num = SIndex + i;
			if(Num > SCount - 1){
				Num -= SCount;
			}
			
			GameObject _text2 = Instantiate ( textPrefab,content2.transform );
            _text2.GetComponent<Image>().sprite = SList[Num].GetComponent<StageSet>().SThumbnail;
			_text2.transform.GetComponentInChildren<Text>().text = SList[Num].GetComponent<StageSet>().StageIndex.ToString();
			_text2.transform.GetComponent<Button>().onClick.AddListener(()=>{ ClickStageThumb(_text2);});
		}

		// The stage preview is replaced on every call, and the unit slots below follow the new
		// stage.
		Destroy(ViewStage);
        ViewStage = Instantiate(SList[SIndex],Stage.transform);
        ViewStage.GetComponent<SpriteRenderer>().sortingLayerName = "Main";

		// Every slot is set; slots past the end of the stage's UnitList are cleared.
		for(int i = 0; i < UnitList.Count;i++){
			UnitList[i].GetComponent<SpriteRenderer>().sprite = i < SList[SIndex].GetComponent<StageSet>().UnitList.Count ? SList[SIndex].GetComponent<StageSet>().UnitList[i].GetComponent<CharacterSet>().SThumbnail2 : null;
		}

		// _GLOBAL always holds the stage on screen, together with that stage's UnitList.
		_GLOBAL.GetComponent<_GLOBAL>().SelectStage = null;
		_GLOBAL.GetComponent<_GLOBAL>().SelectStage = SList[SIndex];
		
		_GLOBAL.GetComponent<_GLOBAL>().UnitList = new List<GameObject>();
		_GLOBAL.GetComponent<_GLOBAL>().UnitList = SList[SIndex].GetComponent<StageSet>().UnitList;
		
		// Online, the random stage (StageIndex 0) is sent as a draw from 1..Count-1, so index 0
		// itself is never sent.
		if(OLC != null){
			if(_GLOBAL.GetComponent<_GLOBAL>().SelectStage.GetComponent<StageSet>().StageIndex == 0){
				OLC.SetStage(Random.Range(1, SList.Count));
			}else{
				OLC.SetStage(SIndex);
			}
		}
	}

	/// <summary>
	/// Stepping back from 0 goes to SCount-1, and stepping past SCount-1 goes to 0.
	/// </summary>
	public void ClickPrevStage(){
		SIndex--;			
		if(SIndex < 0){
			SIndex = SCount - 1;
		}
		
        UpdateSList();
	}
	public void ClickNextStage(){
		SIndex++;		
		if(SIndex > SCount - 1){
			SIndex = 0;
		}
		
        UpdateSList();
	}

	public void ClickStageThumb(GameObject button){
		Btn_NextStage.GetComponent<AudioSource>().PlayOneShot(Btn_NextStage.GetComponent<AudioSource>().clip);
		
		// SIndex is taken from the thumbnail's StageIndex, so this selects the right stage only
		// while each stage's StageIndex equals its position in SList.
		SIndex = int.Parse(button.GetComponentInChildren<Text>().text);
		
        UpdateSList();
	}
	
	/// <summary>
	/// Next has three steps. In an offline CPU battle (GameMode 1) it first moves to the pick for
	/// player two, the CPU. After that it opens the stage screen. From the stage screen it resolves
	/// random picks and starts the battle.
	/// </summary>
	public void TapNextBtn(){
		if(ViewCharacterSelect.activeSelf == true){
			if(FlgChara == 1 && _GLOBAL.GetComponent<_GLOBAL>().GameMode == 1 && _GLOBAL.GetComponent<_GLOBAL>().OnLine == false){
				//プレイヤー2のキャラクターセレクトへ移動
				FlgChara = 2;
				TapCThumbnail(DefaultChara);
				HintText.text = "Player02 Select...";
			}else{
				// Building the strip first sets _GLOBAL.SelectStage before the stage screen
				// appears. The character previews are only hidden, so TapBackBtn can show them
				// again.
				UpdateSList(true);
				
				if(_GLOBAL.GetComponent<_GLOBAL>().Player01Chara){
					ViewCharacter.SetActive(false);
				}
				if(_GLOBAL.GetComponent<_GLOBAL>().Player02Chara && _GLOBAL.GetComponent<_GLOBAL>().GameMode == 1){
					ViewCharacter02.SetActive(false);
				}
				
				ViewCharacterSelect.GetComponent<ObjectControl>().FadeOut(ViewCharacterSelect,0.1f);
				ViewStageSelect.GetComponent<ObjectControl>().FadeIn(ViewStageSelect,0.1f);
				
				if(ViewSelectChara != null && ViewSelectChara.GetComponent<Character>() != null){
					ViewSelectChara.GetComponent<Character>().DestroyCharacter();
				}
				// The stage screen shows player one's pick, or the Random marker when that pick is
				// null.
				if(_GLOBAL.GetComponent<_GLOBAL>().Player01Chara){
					SCharaRandom.SetActive(false);
					ViewSelectChara = Instantiate(_GLOBAL.GetComponent<_GLOBAL>().Player01Chara,SelectChara.transform);
				
					if(ViewSelectChara.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>() != null){
						ViewSelectChara.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>().SortingLayer = "Main";
					}else{
						ViewSelectChara.GetComponent<SpriteRenderer>().sortingLayerName = "Main";
					}
				}else{
					SCharaRandom.SetActive(true);
				}	
			}
			
			// Online, the first tap hides the network message and brings back Next in place of OK.
			if(MNM != null){
				MNM.ViewNetworkMess.GetComponent<ObjectControl>().FadeOut(MNM.ViewNetworkMess,0.05f);
				Btn_OK.SetActive(false);
				Btn_Next.SetActive(true);
			}
		}else{
			
			// Random picks are resolved only here, with a uniform draw over CList. A random stage
			// is replaced by a draw from SList indices 1..Count-1, so the random entry itself is
			// never picked; FlgRandomStage records that the stage was drawn.
			if(_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP01){
				_GLOBAL.GetComponent<_GLOBAL>().Player01Chara = CList[Random.Range(0, CList.Count)];
			}
			if(_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP02){
				_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = CList[Random.Range(0, CList.Count)];
			}
			if(_GLOBAL.GetComponent<_GLOBAL>().SelectStage.GetComponent<StageSet>().StageIndex == 0){
				_GLOBAL.GetComponent<_GLOBAL>().SelectStage = SList[Random.Range(1, SList.Count)];
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomStage = true;
			}else{
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomStage = false;
			}
			
			if(OLC != null){
				OLC.OnLineBattleOK();
			}

			ChangeScene("Battle");
		}
	}
	
	/// <summary>
	/// From the stage screen, this destroys the stage-screen preview, swaps the views and taps a
	/// saved thumbnail again to rebuild the preview and type icon. LastTapCList02 is used when
	/// player two picked in mode 1 or is random; otherwise LastTapCList01 is used.
	/// </summary>
	public void TapBackBtn(){
		if(ViewStageSelect.activeSelf == true){
			
			if(ViewSelectChara != null && ViewSelectChara.GetComponent<Character>() != null){
				ViewSelectChara.GetComponent<Character>().DestroyCharacter();
			}
			
			ViewCharacterSelect.GetComponent<ObjectControl>().FadeIn(ViewCharacterSelect,0.1f);
			ViewStageSelect.GetComponent<ObjectControl>().FadeOut(ViewStageSelect,0.1f);
			
			if(_GLOBAL.GetComponent<_GLOBAL>().Player01Chara){
				ViewCharacter.SetActive(true);
			}
			if(_GLOBAL.GetComponent<_GLOBAL>().Player02Chara && _GLOBAL.GetComponent<_GLOBAL>().GameMode == 1){
				ViewCharacter02.SetActive(true);
				TapCThumbnail(LastTapCList02);
			}else if(_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP02){
				P02CharaType.GetComponent<ChangeImage>().DeleteImage();
				TapCThumbnail(LastTapCList02);
			}else{
				P02CharaType.GetComponent<ChangeImage>().DeleteImage();
				TapCThumbnail(LastTapCList01);
			}
			
			_GLOBAL.GetComponent<_GLOBAL>().FlgRandomStage = false;
		}else{
			// On the character screen, Back goes to the Menu scene while player one is picking, or
			// when this side picks as player two. Otherwise it returns from player two's pick to
			// player one's and clears player two's pick, random flag and preview.
			if(FlgChara == 1 || _GLOBAL.GetComponent<_GLOBAL>().PlayerSide == -1){
				ChangeScene("Menu");
			}else{
				//プレイヤー2選択前にプレイヤー1選択へ戻る
				FlgChara = 1;
				if(ViewCharacter02 != null && ViewCharacter02.GetComponent<Character>() != null){
					ViewCharacter02.GetComponent<Character>().DestroyCharacter();
				}
				_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = null;
				P02CharaType.GetComponent<ChangeImage>().DeleteImage();
				TapCThumbnail(LastTapCList01);
				HintText.text = "Player01 Select...";
				P02Random.SetActive(false);
				_GLOBAL.GetComponent<_GLOBAL>().FlgRandomP02 = false;
			}
		}
	}

	/// <summary>
	/// Lv is 1-based, and every icon is greyed before CPULv[Lv-1] is shown in colour; the default 2
	/// colours CPULv[1]. Lv 0, or a value above CPULv.Count, throws.
	/// </summary>
	public void ChangeCPULv(int Lv = 2){
		_GLOBAL.GetComponent<_GLOBAL>().CPULv = Lv;
		for(int i = 0; i < CPULv.Count; i++){
			CPULv[i].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 1;
		}
		CPULv[Lv-1].GetComponent<_2dxFX_GrayScale>()._EffectAmount = 0;
	}


	/// <summary>
	/// Needs OLC and MNM, which Start sets only online. Lang 0 shows Japanese, 1 shows English, and
	/// any other value shows Chinese.
	/// </summary>
	public void OnLineCharaOK(){
			OLC.CharaCountUp();
			MNM.OpenViewNetworkMess();
			
			if (_GLOBAL.GetComponent<_GLOBAL>().Lang == 0){
				MNM.ChangeOnLineText("対戦相手が選択中です。\r\nしばらくおまちください。", false);
			}else if(_GLOBAL.GetComponent<_GLOBAL>().Lang == 1){
				MNM.ChangeOnLineText("Your opponent is selecting.\r\nPlease wait.", false);
			}else{
				MNM.ChangeOnLineText("你的对手正在选择。\r\n请等一会儿。", false);
			}
			
	}
	/// <summary>
	/// Copies the final networked picks into _GLOBAL before the scene switch.
	/// </summary>
	public void MoveBattle(){
		SyncChara();
			MNM.ViewNetworkMess.GetComponent<ObjectControl>().FadeOut(MNM.ViewNetworkMess,0.05f);
		ChangeScene("Battle");
	}
	
	/// <summary>
	/// Player one's pick and the stage come from the object tagged OnLineControlerS, and player
	/// two's pick comes from the one tagged OnLineControlerR. If either tag finds no object, this
	/// throws.
	/// </summary>
	public void SyncChara(){
		GameObject S = GameObject.FindGameObjectWithTag("OnLineControlerS");
		GameObject R = GameObject.FindGameObjectWithTag("OnLineControlerR");
		_GLOBAL.GetComponent<_GLOBAL>().Player01Chara = S.GetComponent<OnLineControler>().SelectChara01;
		_GLOBAL.GetComponent<_GLOBAL>().Player02Chara = R.GetComponent<OnLineControler>().SelectChara02;
		_GLOBAL.GetComponent<_GLOBAL>().SelectStage = S.GetComponent<OnLineControler>().SelectStage;
	}
}
