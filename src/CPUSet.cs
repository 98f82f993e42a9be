using UnityEngine;


//ローカル NPC制御クラス

public class CPUSet : MonoBehaviour {
    /// <summary>
    /// Percent values are chances from 0 to 100; SummonTime and SPUp are spans in seconds.
    /// </summary>
    public bool CPU = true; //: NPC有無
    public float SummonTime = 3.0f;//: SummonSuppot時間
    public bool Summon_PSummon = true;//: サポート有無
    public int Summon_PSummon_P = 60;//: サポート確率
    public bool Summon_PSkill = true;//: サポート有無
    public int Summon_PSkill_P = 80;//: サポート確率
    public bool Summon_Damage = true;//: サポート有無
    public int Summon_Damage_P = 100;//: サポート確率

    public float SPUp = 5.0f;//: SP増加スパン
    public int SkillUse_P = 100;//: スキル使用率
    public int SkillCounter = 50;//: SkillLevel相殺量

    public bool SPUp_PSummon = true;//: サポート有無
    public int SPUp_PSummon_P = 10;//: サポート確率
    public bool SPUp_PSkill = true;//: サポート有無
    public int SPUp_PSkill_P = 50;//: サポート確率
    public bool SPUp_Damage = true;//: サポート有無
    public int SPUp_Damage_P = 100;//: サポート確率
}
