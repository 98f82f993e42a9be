using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every story entry in order of StoryID.
/// </summary>
public class StoryList : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> AllStoryList = new List<GameObject>();
}
