/*
 * Holds a serialized, Inspector-editable list of AudioClip assets on a component.
 */
using System.Collections.Generic;
using UnityEngine;

public class BGMList : MonoBehaviour
{
    [SerializeField]
    public List<AudioClip> AllBGMList = new List<AudioClip>();
}
