/*
 * Scales this object's AudioSource volume once at start by a sound-effect multiplier. The
 * multiplier is the _GLOBAL-tagged object's MaxVolumeSE when that object exists, and otherwise the
 * saved VolumeSE preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnAudioSource : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        //! _Global呼び出し
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (_globalObj != null)
        {
            gameObject.GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource>().volume * _globalObj.GetComponent<_GLOBAL>().MaxVolumeSE;
        }
        else
        {
            // A missing key returns the -1 default, so only a saved value scales the volume here;
            // for example, a saved 0.5 halves it.
            if (PlayerPrefs.GetFloat("VolumeSE", -1) != -1)
            {
                gameObject.GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource>().volume * PlayerPrefs.GetFloat("VolumeSE");
            }
            else
            {
                gameObject.GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource>().volume * 1;
                // Seeds the preference with 1.0, so the next run without _GLOBAL reads it instead
                // of the default.
                PlayerPrefs.SetFloat("VolumeSE", 1.0f);
            }
        }
    }
}
