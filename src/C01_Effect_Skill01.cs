using UnityEngine;
using UnityEngine.Networking;
public class C01_Effect_Skill01 : AttackEffect
{
	/// <summary>
	/// The base hit handling runs first, then the lose flag (isBlow02) is set on enemy units.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collision)
	{
		base.OnTriggerEnter2D(collision);
		// Only units of the other side whose isBlow02 is still 0 get flagged, so a unit already
		// losing is not flagged again.
		if (collision.gameObject.tag == "Unit" && collision.gameObject.GetComponent<CharacterSet>().PType != PType && collision.gameObject.GetComponent<CharacterSet>().isBlow02 == 0)
		{
			GameObject puzzle = GameObject.FindGameObjectWithTag("Puzzle");
			if (puzzle.GetComponent<Puzzle>().OLC != null)
			{
			}
			// Setting the Network-prefixed property lets UNET sync the lose state to clients.
			collision.gameObject.GetComponent<CharacterSet>().NetworkisBlow02 = 1;
		}
	}
}
