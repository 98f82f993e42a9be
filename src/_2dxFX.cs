/*
 * Holds one static switch, ActiveShadow, which starts as true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class _2DxFX : MonoBehaviour
{
	//影の描画を行うか
	static public bool ActiveShadow = true;
}
