/*
 * Runs a character gallery. On start it splits the shared character list into entries with CType 1
 * and all the rest, then shows one page of thumbnail buttons at a time from the selected group.
 * The tab and paging buttons change CIndex, CCount and SelectCtype and then rebuild the grid
 * through UpdateList, so those three must match the active group before it runs. Tapping a
 * thumbnail fades in a detail view, spawns that character under the Character anchor and loads a
 * backdrop for the current language. The action buttons then drive the character's Animator until
 * TapCloseBtn removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Book : MySceneManager
{
    /// <summary>
    /// Set when a character is spawned in the detail view; TapCloseBtn only tears down while it is
    /// true, so a second close does nothing.
    /// </summary>
    private bool FlgDetail;
    public GameObject ViewDetail;
    public GameObject Detail;
    public GameObject DetailBack;
    public GameObject CharaList;
    /// <summary>
    /// Holds the CType 1 entries, while UList holds every other CType; both keep the order of
    /// CharacterList.
    /// </summary>
    private List<GameObject> CList;
    private List<GameObject> UList;
    /// <summary>
    /// Size of the active group; UpdateList indexes CList or UList up to this, so it must be reset
    /// whenever SelectCtype changes.
    /// </summary>
    private int CCount;
    /// <summary>
    /// Index of the first thumbnail on the current page; it is only set to 0 or moved by ListCount,
    /// so it stays a multiple of ListCount.
    /// </summary>
    private int CIndex;
    public int ListCount = 12;            // 一度に表示するキャラクター数
    public ScrollRect ScrollRect;
    public GameObject content;   // ListそのものにしているGrid
    public GameObject textPrefab;         // Gridから生成するPrefab
    public GameObject Character;         // 表示中のキャラがたつポジションを指定
    private GameObject ViewCharacter;
    public GameObject PlayerOn;
    public GameObject UnitOn;
    public GameObject Btn_PrevChara;
    public GameObject Btn_NextChara;
    public GameObject Btn_Win;
    public GameObject Btn_Lose;


    /// <summary>
    /// 1 selects CList, any other value selects UList; it also decides Win/Lose button visibility
    /// and the unit placement in TapThumbnail.
    /// </summary>
    private int SelectCtype = 1;

    private int MaxPage;
    public Text Page;

    public bool FlgTest;

    private void Start()
    {
        CreateGLOBAL();

        CList = new List<GameObject>();
        UList = new List<GameObject>();
        for (int a = 0; a < CharaList.GetComponent<CharaList>().CharacterList.Count; a++)
        {
            if (CharaList.GetComponent<CharaList>().CharacterList[a].GetComponent<CharacterSet>().CType == 1)
            {
                CList.Add(CharaList.GetComponent<CharaList>().CharacterList[a]);
            }
            else
            {
                UList.Add(CharaList.GetComponent<CharaList>().CharacterList[a]);
            }
        }
        CCount = CList.Count;
        CIndex = 0;
        SelectCtype = 1;
        UpdateList(SelectCtype);
        PlayerOn.SetActive(true);
        UnitOn.SetActive(false);

        // In test mode the anchor's scale is forced back to 1.
        if (FlgTest)
        {
            Character.transform.localScale = new Vector2(1f, 1f);
        }
    }


    private void Update()
    {

    }

    // 表示を更新する
    public void UpdateList(int CType)
    {
        // Destroy takes effect at the end of the frame, so the old thumbnails linger until then
        // alongside the new ones.
        foreach (Transform child in content.transform)
        {
            Destroy(child.gameObject);
        }
        // Clamps the page to the end of the group: with CIndex 12, ListCount 12 and CCount 20,
        // MaxCount becomes 20 and indices 12 to 19 give 8 thumbnails.
        int MaxCount = CIndex + ListCount;
        if (MaxCount > CCount)
        {
            MaxCount = CCount;
        }
        for (int i = CIndex; i < MaxCount; ++i)
        {
            GameObject _text = Instantiate(textPrefab, content.transform);
            if (CType == 1)
            {
                _text.GetComponent<Image>().sprite = CList[i].GetComponent<CharacterSet>().ZThumbnai;
                // TapThumbnail parses this label back and uses it as an index into the full
                // CharacterList, so a character's CIndex has to equal its position there.
                _text.transform.GetComponentInChildren<Text>().text = CList[i].GetComponent<CharacterSet>().CIndex.ToString();
            }
            else
            {
                _text.GetComponent<Image>().sprite = UList[i].GetComponent<CharacterSet>().ZThumbnai;
                _text.transform.GetComponentInChildren<Text>().text = UList[i].GetComponent<CharacterSet>().CIndex.ToString();
            }
            // ボタンのリスナー
            _text.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                TapThumbnail(_text);
            });
        }
        // ページ更新
        MaxPage = ((CCount - 1) / ListCount) + 1;
        // CIndex 12 with ListCount 12 gives page 2.
        int iPage = (CIndex / ListCount) + 1;
        Page.text = iPage.ToString() + " / " + MaxPage.ToString();
        // On a single page both Prev and Next end up hidden.
        if (iPage == 1)
        {
            Btn_PrevChara.SetActive(false);
        }
        else
        {
            Btn_PrevChara.SetActive(true);
        }
        if (iPage == MaxPage)
        {
            Btn_NextChara.SetActive(false);
        }
        else
        {
            Btn_NextChara.SetActive(true);
        }
    }

    public void TapBackBtn()
    {
        ChangeScene("Menu");
    }

    /// <summary>
    /// Switches to the CType 1 group and starts again at its first page.
    /// </summary>
    public void TapPlayerBtn()
    {
        CCount = CList.Count;
        CIndex = 0;
        SelectCtype = 1;
        UpdateList(SelectCtype);
        PlayerOn.SetActive(true);
        UnitOn.SetActive(false);
    }

    /// <summary>
    /// Switches to the other group and starts again at its first page.
    /// </summary>
    public void TaUnitBtn()
    {
        CCount = UList.Count;
        CIndex = 0;
        SelectCtype = 2;
        UpdateList(SelectCtype);
        PlayerOn.SetActive(false);
        UnitOn.SetActive(true);
    }

    public void TaNextChara()
    {
        // Moves only if another page exists: with CCount 20, CIndex 0 goes to 12, and at 12 the
        // test 24 < 20 fails, so it stays.
        if (CIndex + ListCount < CCount)
        {
            CIndex = CIndex + ListCount;
            UpdateList(SelectCtype);
        }
    }

    public void TaPrevChara()
    {
        if (CIndex - ListCount >= 0)
        {
            CIndex = CIndex - ListCount;
            UpdateList(SelectCtype);
        }
    }


    public void TapThumbnail(GameObject button)
    {
        // Taps are ignored while the detail view is open, so only one character is spawned at a
        // time.
        if (!ViewDetail.activeSelf)
        {
            ViewDetail.GetComponent<ObjectControl>().FadeIn(ViewDetail, 0.1f);

            if (SelectCtype == 1)
            {
                // The parsed label indexes the full CharacterList, not CList or UList.
                ViewCharacter = Instantiate(CharaList.GetComponent<CharaList>().CharacterList[int.Parse(button.GetComponentInChildren<Text>().text)], Character.transform);
                Btn_Win.SetActive(true);
                Btn_Lose.SetActive(true);
            }
            else
            {
                ViewCharacter = Instantiate(CharaList.GetComponent<CharaList>().CharacterList[int.Parse(button.GetComponentInChildren<Text>().text)], Character.transform);
                Btn_Win.SetActive(false);
                Btn_Lose.SetActive(false);
            }

            // Live2D models are sorted through their render controller; any other character is
            // expected to carry a SpriteRenderer.
            if (ViewCharacter.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>() != null)
            {
                // Sorting Orderをキャラの手前になるように設定してあげれば、キャラを見やすくできます
                ViewCharacter.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>().SortingLayer = "FrontOver";
                ViewCharacter.GetComponent<Live2D.Cubism.Rendering.CubismRenderController>().SortingOrder = 1;
            }
            else
            {
                ViewCharacter.GetComponent<SpriteRenderer>().sortingLayerName = "FrontOver";
            }

             

            // Resource names are built from the first two characters of the spawned object's name,
            // which Instantiate copies from the prefab name before adding "(Clone)". The detail
            // image is then picked by the global Lang index.
            DetailBack.GetComponent<SpriteRenderer>().sprite = (Resources.Load("C" + ViewCharacter.name.Substring(0, 2) + "_ZDetail") as GameObject).GetComponent<ZDetail>().DetailImageList[_GLOBAL.GetComponent<_GLOBAL>().Lang];

            // Vector2 is a copy, so the edits below take effect only when it is assigned back.
            Vector2 CharaPos = Character.transform.position;

            if (SelectCtype == 2)
            {
                // Characters from the non-CType-1 group are placed at a fixed x and moved 185
                // units below the anchor.
                CharaPos.x = 170f;
                CharaPos.y = CharaPos.y - 185f;
                // アニメーション挙動る為の下記コード
                if (ViewCharacter.GetComponent<Animator>() != null)
                {
                    // Assigns an instance of the animator controller named with the same
                    // two-character prefix.
                    ViewCharacter.GetComponent<Animator>().runtimeAnimatorController = Instantiate(Resources.Load("Chara_" + ViewCharacter.name.Substring(0, 2) + "_Anim")) as RuntimeAnimatorController;
                }
            }

            ViewCharacter.transform.position = CharaPos;

            FlgDetail = true;

            // Plays the clip set on the tapped button's own AudioSource.
            button.GetComponent<AudioSource>().PlayOneShot(button.GetComponent<AudioSource>().clip);
        }
    }


    // キャラ操作 // ===========================
    public void TapStandBtn()
    {
        // Each action method uses the character spawned by TapThumbnail and does nothing if it has
        // no Animator.
        if (ViewCharacter.GetComponent<Animator>() != null)
        {
            ViewCharacter.GetComponent<Animator>().SetBool("Win", false);
            ViewCharacter.GetComponent<Animator>().SetBool("Lose", false);
        }
    }

    public void TapAttackBtn()
    {
        if (ViewCharacter.GetComponent<Animator>() != null)
        {
            ViewCharacter.GetComponent<Animator>().SetBool("Win", false);
            ViewCharacter.GetComponent<Animator>().SetBool("Lose", false);

            // The poses are cleared before the trigger fires, so the attack is not held in a Win
            // or Lose state; test mode also spawns the attack effect.
            ViewCharacter.GetComponent<Animator>().SetTrigger("Attack");
            if (FlgTest)
            { 
                StartCoroutine(Attack01());
            }
        }
    }

    private IEnumerator Attack01()
    {
        // Waits the character's start delay, then spawns the effect at the character's position,
        // draws it above it at 70% alpha, and destroys it after AE01_DispTime.
        yield return new WaitForSeconds(ViewCharacter.GetComponent<CharacterSet>().AE01_DispStart);
        GameObject _attack = Instantiate(ViewCharacter.GetComponent<CharacterSet>().AttackEffect01, new Vector2(ViewCharacter.transform.position.x, ViewCharacter.transform.position.y), Quaternion.identity);
        _attack.GetComponent<AttackEffect>().MoveStartPos();
        _attack.GetComponent<AttackEffect>().FlgActive = true;
        _attack.GetComponent<SpriteRenderer>().sortingLayerName = "FrontOver";
        _attack.GetComponent<SpriteRenderer>().sortingOrder = 3;
        _attack.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.7f);
        Destroy(_attack, ViewCharacter.GetComponent<CharacterSet>().AE01_DispTime);
    }

    public IEnumerator SkillAttack01()
    {
        // The Skill trigger fires at once; after SE01_DispStart the main and sub effects spawn
        // together and both are destroyed after SE01_DispTime.
        ViewCharacter.GetComponent<Animator>().SetTrigger("Skill");
        yield return new WaitForSeconds(ViewCharacter.GetComponent<CharacterSet>().SE01_DispStart);
        GameObject _SkillEffect = Instantiate(ViewCharacter.GetComponent<CharacterSet>().SkillEffect01, new Vector2(ViewCharacter.transform.position.x, ViewCharacter.transform.position.y), Quaternion.identity);
        _SkillEffect.GetComponent<AttackEffect>().MoveStartPos();
        _SkillEffect.GetComponent<AttackEffect>().FlgActive = true;
        _SkillEffect.GetComponent<SpriteRenderer>().sortingLayerName = "FrontOver";
        _SkillEffect.GetComponent<SpriteRenderer>().sortingOrder = 3;
        Destroy(_SkillEffect, ViewCharacter.GetComponent<CharacterSet>().SE01_DispTime);

        GameObject _SkillEffect01_Sub = Instantiate(ViewCharacter.GetComponent<CharacterSet>().SkillEffect01_Sub, new Vector2(ViewCharacter.transform.position.x, ViewCharacter.transform.position.y), Quaternion.identity);
        _SkillEffect01_Sub.GetComponent<AttackEffect>().MoveStartPos();
        _SkillEffect01_Sub.GetComponent<SpriteRenderer>().sortingLayerName = "FrontOver";
        Destroy(_SkillEffect01_Sub, ViewCharacter.GetComponent<CharacterSet>().SE01_DispTime);
    }

    public void TapDamageBtn()
    {
        // In test mode this button plays the skill sequence instead of the damage reaction.
        if (FlgTest)
        {
            StartCoroutine(SkillAttack01());
        }
        else
        {
            if (ViewCharacter.GetComponent<Animator>() != null)
            {
                ViewCharacter.GetComponent<Animator>().SetBool("Win", false);
                ViewCharacter.GetComponent<Animator>().SetBool("Lose", false);

                ViewCharacter.GetComponent<Animator>().SetTrigger("Damage");
            }
        }
    }

    public void TapWinBtn()
    {
        if (ViewCharacter.GetComponent<Animator>() != null)
        {
            // Lose is cleared before Win is set, so only one pose flag is on at a time.
            ViewCharacter.GetComponent<Animator>().SetBool("Lose", false);
            ViewCharacter.GetComponent<Animator>().SetBool("Win", true);
        }
    }

    public void TapLoseBtn()
    {
        if (ViewCharacter.GetComponent<Animator>() != null)
        {
            ViewCharacter.GetComponent<Animator>().SetBool("Win", false);
            ViewCharacter.GetComponent<Animator>().SetBool("Lose", true);
        }
    }
    // キャラ操作 // 終

    public void TapCloseBtn()
    {
        if (FlgDetail)
        {
            // Tears down the character, fades out the view, then clears the flag so thumbnails
            // accept taps again.
            ViewCharacter.GetComponent<Character>().DestroyCharacter();
            ViewDetail.GetComponent<ObjectControl>().FadeOut(ViewDetail, 0.1f);
            FlgDetail = false;
        }
    }

}
