/*
 * A plain MonoBehaviour with empty Start and Update, not an AttackEffect.
 */
using UnityEngine;
using UnityEngine.Networking;
public class C06_Effect_Skill01 : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
