/*
 * A launched piece whose AttackStart pushes and spins it toward PType's side before enabling hits.
 */
using UnityEngine;
using UnityEngine.Networking;
public class C08_Effect_Skill01_02 : AttackEffect
{
	public int VectorX = 35000;

	public int VectorY = 40000;

	public int Torque = -100;

	public void AttackStart(int PTypeA)
	{
		PType = PTypeA;
		// With PTypeA −1 and the defaults, the force is (−35000, 40000) and the torque is 100.
		gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(VectorX * PTypeA, VectorY));
		gameObject.GetComponent<Rigidbody2D>().AddTorque(Torque * PTypeA);
		FlgActive = true;
	}
}
