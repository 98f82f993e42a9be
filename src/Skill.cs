/*
 * Holds inspector-set data for a special move and one skill: effect objects, sound clips, an SP
 * cost and timing values in seconds. It has no behaviour of its own.
 */
using UnityEngine;

public class Skill : MonoBehaviour
{
    //! 必殺技
    public GameObject SSkillEffect_F;
    public GameObject SSkillEffect_B;
    public AudioClip  SSkill_SE;
    public float SSE_DispStart; //! 何秒後に出現させる？
    public float SSE_DispEnd;
    //! スキル
    public GameObject SkillEffect01;
    public GameObject SkillEffect01_Sub;
    public AudioClip  Skill01_SE;
    public sbyte      SkillPoint; //! スキルを使うのに必要なSP
    public float      SE01_DispStart; //! 何秒後に出現させる？
    public float      SE01_DispTime; //! エフェクトを何秒間出現させたままにしておく？
}
