/*
 * Adds no members, so all its hit behavior comes from AttackEffect.
 */
using UnityEngine;
using UnityEngine.Networking;
public class C03_Effect_Skill01 : AttackEffect
{

}
