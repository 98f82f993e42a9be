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
	/// Must run before the burst can count hits, since FlgActive starts the hit handling.
	/// </summary>
	public void AttackStart(int PTypeA)
	{
		PType = PTypeA;
		FlgActive = true;
	}
}
