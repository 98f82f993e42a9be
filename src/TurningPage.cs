/*
 * Turns this object's children into pages. Start collects them, hides them all, drops SkipPage
 * pages from the end and shows the first one. The next and back buttons cross-fade neighbouring
 * pages, and ShowBtn hides each button when no page lies in its direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TurningPage : ObjectControl
{
    public GameObject Btn_Next;
    public GameObject Btn_Back;
    List<GameObject> PageList;
    int PageIndex;
    public int SkipPage;
    // Start is called before the first frame update
    public void Start()
    {
        PageList = new List<GameObject>();
        foreach (Transform child in transform)
        {
            PageList.Add(child.gameObject);
            child.gameObject.SetActive(false);
        }
        int allpage = PageList.Count;
        // Pages are removed from the end: with 6 children and SkipPage 2, indices 5 and then 4 go,
        // leaving pages 0 to 3. A SkipPage larger than the child count throws. Removed pages stay
        // hidden.
        for (int i = 0; i < SkipPage; i++)
        {
            PageList.RemoveAt(allpage - 1 - i);
        }

        PageIndex = 0;
        ShowBtn(PageIndex);
        // With no pages, both buttons are hidden, overriding what ShowBtn just set.
        if (PageList.Count > 0)
        {
            PageList[0].SetActive(true);
        }
        else
        {
            Btn_Next.SetActive(false);
            Btn_Back.SetActive(false);
        }
    }

    /// <summary>
    /// No bounds check here; this relies on ShowBtn having hidden the next button on the last page.
    /// </summary>
    public void TapNextBtn()
    {
        PageList[PageIndex + 1].GetComponent<ObjectControl>().FadeIn(PageList[PageIndex + 1], 0.1f);
        PageList[PageIndex].GetComponent<ObjectControl>().FadeOut(PageList[PageIndex],0.1f);
        PageIndex++;
        ShowBtn(PageIndex);
    }

    public void TapBackBtn()
    {
        PageList[PageIndex - 1].GetComponent<ObjectControl>().FadeIn(PageList[PageIndex - 1], 0.1f);
        PageList[PageIndex].GetComponent<ObjectControl>().FadeOut(PageList[PageIndex], 0.1f);
        PageIndex--;
        ShowBtn(PageIndex);
    }

    private void ShowBtn(int PageIndex)
    {
        if (PageIndex == PageList.Count - 1)
        {
            Btn_Next.SetActive(false);
        }
        else
        {
            Btn_Next.SetActive(true);
        }

        if (PageIndex == 0)
        {
            Btn_Back.SetActive(false);
        }
        else
        {
            Btn_Back.SetActive(true);
        }
    }
}
