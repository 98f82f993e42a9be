/*
 * Each physics step it adds Speed×PType×Time.deltaTime×50 to x, so PType's sign sets the
 * direction, and it keeps AttackEffect's hit handling.
 */
using UnityEngine;
using UnityEngine.Networking;
public class C02_Effect_Skill01 : AttackEffect
{
	public float Speed;

	private void Start()
	{
	}

	private void FixedUpdate()
	{
		Vector2 vector = gameObject.transform.position;
		vector.x += Speed * PType * Time.deltaTime * 50f;
		gameObject.transform.position = vector;
	}
}
