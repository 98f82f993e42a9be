using UnityEngine;
/// <summary>
/// Burst spawned on hit; it stays inactive until AttackStart supplies the side.
/// </summary>
public class C07_Effect_Skill01_02 : AttackEffect
{
	private void Start()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
	}

	/// <summary>
	/// Sets the side the burst damages and turns its hit handling on.
	/// </summary>
	public void AttackStart(int PTypeA)
	{
		PType = PTypeA;
		FlgActive = true;
	}
}
