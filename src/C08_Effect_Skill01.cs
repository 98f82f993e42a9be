/*
 * Fires three launched pieces in a timed sequence: Start runs CreateAttack, which for each piece
 * plays the clip, spawns the piece as a child, arms it with this effect's PType and schedules its
 * removal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
public class C08_Effect_Skill01 : AttackEffect
{
	public GameObject Effect01;

	public GameObject Effect02;

	public GameObject Effect03;

	private void Start()
	{
		StartCoroutine(CreateAttack());
	}

	private IEnumerator CreateAttack()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
		GameObject _Effect01 = Instantiate(Effect01, gameObject.transform);
		_Effect01.GetComponent<C08_Effect_Skill01_02>().AttackStart(PType);
		Destroy(_Effect01, 2f);
		// Waves come at 0, 0.1 and 0.2 s; the third lives 2.2 s, so the last piece goes at about
		// 2.4 s.
		yield return new WaitForSeconds(0.1f);
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
		GameObject _Effect02 = Instantiate(Effect02, gameObject.transform);
		_Effect02.GetComponent<C08_Effect_Skill01_02>().AttackStart(PType);
		Destroy(_Effect02, 2f);
		yield return new WaitForSeconds(0.1f);
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
		GameObject _Effect03 = Instantiate(Effect03, gameObject.transform);
		_Effect03.GetComponent<C08_Effect_Skill01_02>().AttackStart(PType);
		Destroy(_Effect03, 2.2f);
	}
}
