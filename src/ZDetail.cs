/*
 * Holds an inspector-filled sprite list for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZDetail : MonoBehaviour
{
    //! 今使っているやつ
    [SerializeField]
    public List<Sprite> DetailImageList = new List<Sprite>();
}
