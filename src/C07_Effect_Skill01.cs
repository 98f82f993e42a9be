/*
 * A projectile that moves along x like the other effects; when it hits an opposing Player or Unit
 * it spawns a short-lived burst, then runs the base hit handling.
 */
using UnityEngine;
using UnityEngine.Networking;
public class C07_Effect_Skill01 : AttackEffect
{
	public GameObject Effect01;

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

	public void OnTriggerEnter2D(Collider2D collision)
	{
		// While inactive, both the burst and the base hit handling are skipped.
		if (!FlgActive)
		{
			return;
		}
		// Only EType 1 spawns the burst, and only against a target whose CharacterSet has a
		// different PType.
		if (EType == 1 && (collision.gameObject.tag == "Player" || collision.gameObject.tag == "Unit") && collision.gameObject.GetComponent<CharacterSet>().PType != PType)
		{
			Vector2 vector = gameObject.transform.position;
			GameObject _Effect01 = Instantiate(Effect01, vector, Quaternion.identity);
			_Effect01.GetComponent<C07_Effect_Skill01_02>().AttackStart(PType);
			// The burst is removed after 0.5 s.
			Destroy(_Effect01, 0.5f);
		}
		base.OnTriggerEnter2D(collision);
	}
}
