using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every stage; entry 0 is the random stage.
/// </summary>
public class StageList : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> AllStageList = new List<GameObject>();
}
