/*
 * Scales this object's AudioSource volume once at start by a music multiplier. The multiplier is
 * the _GLOBAL-tagged object's MaxVolume when that object exists, and otherwise the saved VolumeBGM
 * preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGMAudioSource : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        //! _Global呼び出し
        GameObject _globalObj = GameObject.FindGameObjectWithTag("_GLOBAL");
        if (_globalObj != null)
        {
            gameObject.GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource>().volume * _globalObj.GetComponent<_GLOBAL>().MaxVolume;
        }
        else
        {
            // The -1 default marks an unsaved preference. With a saved 0.5, an inspector volume of
            // 0.8 becomes 0.4.
            if (PlayerPrefs.GetFloat("VolumeBGM", -1) != -1)
            {
                gameObject.GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource>().volume * PlayerPrefs.GetFloat("VolumeBGM");
            }
            else
            {
                gameObject.GetComponent<AudioSource>().volume = gameObject.GetComponent<AudioSource>().volume * 1;
                // Multiplying by 1 keeps the volume as set, and storing 1.0 sends later runs
                // through the saved branch.
                PlayerPrefs.SetFloat("VolumeBGM", 1.0f);
            }
        }
    }
}
