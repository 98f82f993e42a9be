/*
 * Shows one image as a timed splash: the image fades in, holds, fades out, and then the Title
 * scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cregit : MySceneManager
{
    public GameObject Cregit_Image;

    float FadeTime = 0.5f;
    float DisplayTime = 3.0f;

    private void Start()
    {
        CreateGLOBAL();
        Cregit_Image.GetComponent<ObjectControl>().FadeIn(Cregit_Image, FadeTime);
        StartCoroutine(AutoChangeScene("Title", FadeTime, DisplayTime));
    }

    private void Update()
    {
        
    }

    private IEnumerator AutoChangeScene(string SceneName, float FadeTime, float DisplayTime)
    {
        // With the defaults, the fade-out starts after 0.5 + 3.0 = 3.5 seconds, and
        // AutoChangeScene2 changes the scene FadeTime later, at 4.0 seconds.
        yield return new WaitForSeconds(FadeTime + DisplayTime);
        Cregit_Image.GetComponent<ObjectControl>().FadeOut(Cregit_Image, FadeTime);
        StartCoroutine(AutoChangeScene2(SceneName, FadeTime));
    }


    private IEnumerator AutoChangeScene2(string SceneName, float FadeTime)
    {
        yield return new WaitForSeconds(FadeTime);
        ChangeScene(SceneName);
    }
}
