/*
 * Drives one battle character, which is either a player character (CType 1) or a summoned ally or
 * enemy unit (CType 2), across the puzzle battle field. Start looks up the Puzzle object and its
 * Battle, and MoveStartPos (run from OnStartClient) sets the side, layer, parent, draw order and
 * unit index, then sets FlgActive. FixedUpdate and the 2D trigger callbacks read the shared flags
 * IsAttack, IsDamage, IsDown, FlgMove and FlgActive to choose when to move, attack or take damage.
 * Attacks, damage, skills and balloons run as coroutines, which are kept in fields so a newer
 * action can stop an older one. Falling is routed through UnitDown, which hands off to the online
 * controller when one is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


//： @brief キャラ設定クラス
public class CharacterSet : NetworkBehaviour {
    public int CIndex;          //: キャラクターインデックス
    public int CType;           //：キャラ種別（1：プレイヤー　2：味方・敵）
    public Sprite SThumbnail;   //：サムネ表示
    public Sprite SThumbnail2;  //：サムネ表示（ストーリー編集用）
    public Sprite CutIn;        //：カットイン表示
    public Sprite Block;        //：ブロック表示
    public Sprite ZThumbnai;    //：使用中ユニット表示
    public int PType = 1; //：1:プレイヤー1　-1：プレイヤー2
    /*  1：ストップユニット　2：アタックユニット　3：通過ユニット  */
    public int AType;            //：キャラ動作タイプ
    public int MaxHP;            //：HP最大値
    public float MoveSpeed;      //:移動速度
    public float AttackInterval; //: 攻撃間隔
    /// <summary>
    /// Attack-type enemies lower this by one per shot, and ShotAttack sets it to -1 once it reaches
    /// 0 or below. FixedUpdate treats -1 as finished and starts no more attacks.
    /// </summary>
    public int AttackCount;      //: 攻撃回数（2or3）
    public float DamagedTime;    //: ダメージ時間
    public GameObject AttackEffect01; //: 攻撃エフェクト
    public float AE01_DispStart; //: 攻撃エフェクト表示までの時間
    public float AE01_DispTime;  //:　攻撃エフェクト表示時間
    /**SKILL***/
    public GameObject SSkillEffect_F; //:必殺エフェクト（4コマ以下、手前）
    public GameObject SSkillEffect_B; //:必殺エフェクト（4コマ以下、向こう）
    public AudioClip SSkill_SE;       //:必殺SE
    public float SSE_DispStart;        //:必殺エフェクト時間
    public float SSE_DispEnd;          //:必殺エフェクト時間
    public GameObject SkillEffect01;   //:単体スキルエフェクト
    public GameObject SkillEffect01_Sub;
    public AudioClip Skill01_SE;
    public sbyte SkillPoint;   //:スキルポイント
    public float SE01_DispStart;     //:スキル１エフェクト時間
    public float SE01_DispTime;   //:スキル１エフェクト時間
    public float SE01_Interval;     //:スキル１アニメーション時間

    /**　会話　***/
    [SerializeField]
    public List<string> Balloon_Attack01List = new List<string>();
    [SerializeField]
    public List<string> Balloon_DamageList = new List<string>();
    [SerializeField]
    public List<string> Balloon_Skill01List = new List<string>();
    [SerializeField]
    public List<string> Balloon_SSkillList = new List<string>();
    public string Balloon_Attack01;   //:通常攻撃のせりふ
    public string Balloon_Damage;   //:ダメージ時のせりふ
    public string Balloon_Skill01;   //:スキル１攻撃のせりふ
    public string Balloon_SSkill;   //:必殺攻撃のせりふ

    

    /// <summary>
    /// Index into the Balloon_*List lists, read from _GLOBAL in Start, so each list needs at least
    /// Lang + 1 entries.
    /// </summary>
    private int Lang;

    public GameObject StoryAnim;

    //From Server XML
    public int Uindex;//:Unit ID
    public int UnitNum;
    public int Hp;
    /// <summary>
    /// Set to true only at the end of MoveStartPos. Until then, FixedUpdate and the enter and stay
    /// triggers do nothing for this character.
    /// </summary>
    public bool FlgActive;      //:Block出力時に動かないようにする
    private bool IsDamage;      //: ダメージを受けた時に攻撃しない状態用
    public bool IsDown;         //: 倒れたら状態保存用

    public bool IsAttack;       //; 攻撃中状態保存用
    /// <summary>
    /// Cleared while an opposing Player or Unit is touching (OnTriggerStay2D), and set again when
    /// that opposing object leaves (OnTriggerExit2D).
    /// </summary>
    private bool FlgMove = true;//; 移動可能状態保存用
    public bool CanAttack = true; //;Force Stop の際の利用
    private GameObject Balloon;

    //Coroutine
    private IEnumerator CoroutineBalloon;  // ふきだしコルーチン
    private IEnumerator CoroutineAttack01; // 攻撃コルーチン
    private IEnumerator CoroutineWaitDamage; // ダメージ時の動きコルーチン

    private IEnumerator CoroutineSkillAttack01; // スキル攻撃コルーチン

    //For Puzzle (GameManager)
    private GameObject Puzzle;
    private GameObject OnLineControler;

    /// <summary>
    /// Subtracted from Battle.OnLineTime in Start and in MoveStartPos to get how late this
    /// character appeared.
    /// </summary>
    [SyncVar] //SummonTime
    public float SummonTime;

    [SyncVar]
    public int isBlow01; //Server NPC用NockBack判定
    /// <summary>
    /// Makes the knockback in Update run once, even though isBlow01 stays 1 on later frames.
    /// </summary>
    private bool Blow01Flg;
    [SyncVar]
    public int isBlow02; //Server NPC用Lose判定
    //! UNetが[SyncVar] isBlow02 から生成するプロパティ
    public int NetworkisBlow02
    {
        get { return isBlow02; }
        set { SetSyncVar(value, ref isBlow02, 4u); }
    }
    private bool Blow02Flg;

    /// <summary>
    /// Example: OnLineTime 10.0 and SummonTime 9.5 give 0.5, so an AttackInterval of 2.0 gives a
    /// first wait of 1.5 s in ShotAttack and DirectAttack.
    /// </summary>
    private float MarginTime;  //ローカル開始に誤差がある際の調整用（遅延分）

    /***********************/
    void Awake()
    {
        // Only player characters take their skill data from a Resources prefab. The local Puzzle
        // found here does not set the field; Start does that.
        if (CType == 1)
        {
            GameObject Puzzle = GameObject.FindGameObjectWithTag("Puzzle");

            // The name needs at least two characters, or Substring throws. Names starting with
            // "00" keep their serialized skill fields.
            if (Puzzle && name.Substring(0, 2)!="00")
            {
                // Example: a name starting "07" loads "C07_Skill_obj" from Resources and copies
                // its skill effects, sounds, timings and SkillPoint onto this character.
                GameObject CObj = (GameObject)Resources.Load("C" + name.Substring(0, 2) + "_Skill_obj");
                Skill c = CObj.GetComponent<Skill>();
                SSkillEffect_F = c.SSkillEffect_F;
                SSkillEffect_B = c.SSkillEffect_B;
                SSkill_SE = c.SSkill_SE;
                SSE_DispStart = c.SSE_DispStart;
                SSE_DispEnd = c.SSE_DispEnd;
                SkillEffect01 = c.SkillEffect01;
                SkillEffect01_Sub = c.SkillEffect01_Sub;
                Skill01_SE = c.Skill01_SE;
                SkillPoint = c.SkillPoint;
                SE01_DispStart = c.SE01_DispStart;
                SE01_DispTime = c.SE01_DispTime;
            }
        }
    }

    // Use this for initialization
    public void Start()
    {
        GameObject Puzzle = GameObject.FindGameObjectWithTag("Puzzle");
        this.Puzzle = Puzzle;
        if (Puzzle)
        {
            MarginTime = this.Puzzle.GetComponent<Puzzle>().Battle.GetComponent<Battle>().OnLineTime - SummonTime;
            // HP is reset to MaxHP only when a Puzzle object exists.
            Hp = MaxHP;

            if (CType == 1)
            {
                if (PType == 1)
                {
                    Balloon = this.Puzzle.GetComponent<Puzzle>().P01Balloon;
                }
                else
                {
                    Balloon = this.Puzzle.GetComponent<Puzzle>().P02Balloon;
                }

                // PType is 1 or -1 (Battle.PlacePlayer sets it), so multiplying the x scale mirrors
                // player-two characters to face left.
                this.gameObject.transform.localScale = new Vector2(gameObject.transform.localScale.x  * PType, gameObject.transform.localScale.y);
            }
            else
            {
                // Pass-through units (AType 3) start their leap attack at once and are marked
                // attacking, so FixedUpdate does not move or re-trigger them until a hit clears
                // IsAttack.
                if (AType == 3)
                {
                    IsAttack = true;
                    StartCoroutine(DirectAttack());
                }
                // Both attack units and pass-through units show the summon effect 20 units above
                // themselves, and it is destroyed after 0.6 s.
                if (AType > 1) {
                    GameObject summon = Instantiate(Puzzle.GetComponent<Puzzle>().Effect_Summon, new Vector2(gameObject.transform.position.x, gameObject.transform.position.y + 20f), Quaternion.identity);
                    Destroy(summon, 0.6f);
                }
            }
        }

        // Runs even without a Puzzle, so a _GLOBAL-tagged object must always exist.
        Lang = GameObject.FindGameObjectWithTag("_GLOBAL").GetComponent<_GLOBAL>().Lang;

    }

    // Update is called once per frame
    public void Update() {
        //NpcのNockBack
        if (isBlow01 == 1 && Blow01Flg == false)
        {
            Blow01Flg = true;
            this.gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            this.gameObject.GetComponent<Rigidbody2D>().gravityScale = 100f;
            // The force uses -PType, so the unit is thrown back toward its own side. UnitDown then
            // adds its own push and marks the unit down.
            this.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2((55000 * -PType), 40000));
            this.gameObject.GetComponent<Rigidbody2D>().AddTorque(-100f * -PType);
            UnitDown();
        }

        //NpcのLose
        if (isBlow02 == 1 && Blow02Flg == false)
        {
            Blow02Flg = true;
            // Switching to AType 3 means FixedUpdate no longer starts attacks for this unit.
            AType = 3;
            this.gameObject.GetComponent<Animator>().SetTrigger("Lose");
            // A unit that is already down is not pushed. A standing one is pushed forward along
            // PType, the opposite way to the knockback.
            if (IsDown == false)
            {
                this.gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                this.gameObject.GetComponent<Rigidbody2D>().gravityScale = 100f;
                this.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2((45000 * PType), 20000));
            }
        }
    }

    public void FixedUpdate() {
        if ((!IsDown) && (FlgActive))  //倒されていない且つ Active時
        {
            if ((FlgMove == true) && (!IsDamage) && (IsAttack == false))
            {
                // Only units walk. Player characters stay in place and only attack.
                if (CType == 2)
                {
                    MoveChara(MoveSpeed);
                }
                // Attack-type characters (AType 2) start attacking while they are free to move. An
                // AttackCount of -1 means an enemy has used up its shots.
                if (AType == 2 && AttackCount != -1)
                {
                    if (IsAttack == false && CanAttack)
                    {
                        //ワープアタック
                        if (CType == 1)
                        {
                            // IsAttack is set before the coroutine starts so the next physics step
                            // does not start a second attack.
                            IsAttack = true;
                            ResetCoroutine(CoroutineAttack01);
                            ResetCoroutine(CoroutineSkillAttack01);
                            CoroutineAttack01 = Attack01();
                            StartCoroutine(CoroutineAttack01);
                        }
                        else
                        {
                            IsAttack = true;
                            StartCoroutine(ShotAttack());
                        }
                    }
                }
            }
        }
    }

    //: キャラの移動
    //:MoveX 移動値
    private void MoveChara(float MoveX) {
        Vector2 pos = this.gameObject.transform.position;
        // In FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the factor
        // deltaTime*50 is 1 and the unit moves MoveSpeed*PType per step.
        pos.x = pos.x + MoveX * PType * Time.deltaTime *50;
        this.gameObject.transform.position = pos;
        if (CType == 2 && AType == 2)
        {
            // Attack enemies that retreat with MoveSpeed -5 after their last shot are removed this
            // way once they pass x = ±800.
            if (pos.x < -800 || 800 < pos.x) //画面外に動いたらを倒される判定
            {
                UnitDown();
            }
        }
    }

    // Enter Trigger
    private void OnTriggerEnter2D(Collider2D collision) {
        // Colliders of characters on the same side are ignored. Colliders with no CharacterSet
        // still pass this check.
        if ((!IsDown) && (FlgActive) && (!(collision.gameObject.GetComponent<CharacterSet>() && collision.gameObject.GetComponent<CharacterSet>().PType == PType)))
        {
            //;攻撃エフェクトにあたった場合
            if (collision.gameObject.tag == "AttackEffect" && (collision.gameObject.GetComponent<AttackEffect>().PType != PType))
            {
                // Each hit starts its own WaitDamage, so overlapping hits each lower Hp.
                StartCoroutine(WaitDamage(collision.gameObject.GetComponent<AttackEffect>().Damage));
            }

            // When a pass-through unit (AType 3) touches this character, an enemy loses 1 HP and a
            // player takes 0, which plays the reaction without HP loss.
            if (collision.gameObject.GetComponent<CharacterSet>() && collision.gameObject.tag == "Unit" && collision.gameObject.GetComponent<CharacterSet>().AType == 3)
            {
                if (CType == 2)
                {
                    StartCoroutine(WaitDamage(1));
                }
                else
                {
                    StartCoroutine(WaitDamage(0));
                }
            }

            // An enemy pass-through unit is downed when it reaches any Player or Unit, after an
            // extra upward push.
            if (CType == 2 && (AType == 3)) //普通の敵は下から到達
            {
                if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "Unit")
                {
                    gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 60000));
                    UnitDown();
                }
            }
        }
    }

    // Trigger Method
    private void OnTriggerStay2D(Collider2D collision) {
        // Nothing reacts while this character is attacking, damaged, down or inactive, so an
        // attack only starts when the previous one has cleared IsAttack.
        if ((!IsAttack) && (!IsDamage) && (!IsDown) && (FlgActive) && (!(collision.gameObject.GetComponent<CharacterSet>() && collision.gameObject.GetComponent<CharacterSet>().PType == PType)))
        {
            //同じレイヤーの場合
            if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "Unit")
            {
                FlgMove = false;
            }
            if (AType == 1 ) //アタッカーは Playerにあたったら止まって攻撃
            {
                // The other object must have a CharacterSet here. Targets with AType 0 stop this
                // character but are not attacked.
                if((collision.gameObject.tag == "Player" || collision.gameObject.tag == "Unit") && collision.gameObject.GetComponent<CharacterSet>().AType !=0)
                {
                    IsAttack = true;
                    ResetCoroutine(CoroutineAttack01);
                    ResetCoroutine(CoroutineSkillAttack01);
                    //Attack01
                    CoroutineAttack01 = Attack01();
                    StartCoroutine(CoroutineAttack01);
                }
            }
        }
    }

    //; Trigger  Method
    private void OnTriggerExit2D(Collider2D collision) {
        if (!IsDown)
        {
            //同じレイヤーの場合
            if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "Unit")
            {
                // Only an opposing character leaving lets this one walk again.
                if (collision.gameObject.GetComponent<CharacterSet>().PType != PType)
                {
                    FlgMove = true;
                }
            }
        }
    }

    //ユニット倒される
    //: @param ServerCommand For NetWork
    public void UnitDown(bool ServerCommand = false) {
        // Repeated calls after the first fall do nothing, so the unit count is lowered only once.
        if (IsDown)
        {return;}

        //;Server 処理
        if (Puzzle.GetComponent<Puzzle>().OLC != null)
        {
            // Online, a local call only sends the unit's netId to the online controller and
            // returns. The fall below happens only when ServerCommand is true or there is no
            // online controller.
            if (ServerCommand == false)
            {
                Puzzle.GetComponent<Puzzle>().OLC.UnitDown(gameObject.GetComponent<NetworkIdentity>().netId);
                return;
            }
        }

        IsDown = true;
        gameObject.GetComponent<Animator>().SetBool("Lose", true);
        gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        gameObject.GetComponent<Rigidbody2D>().gravityScale = 100;
        gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(-8000 * PType, 5000));
        // The collider is removed after 0.2 s so the falling body stops triggering hits, and the
        // whole object is removed after 2 s.
        Destroy(gameObject.GetComponent<BoxCollider2D>(),0.2f);
        Destroy(gameObject, 2.0f);

        if (Puzzle != null)
        {
            // Lowers this side's count for Uindex by one. Clearing the field also stops later HP
            // updates from WaitDamage.
            Puzzle.GetComponent<Puzzle>().CountUnit(PType, Uindex, -1);
            Puzzle = null;
        }
    }

    // 味方がダメージを受けたときの処理
    public IEnumerator WaitDamage(int Damage = 1) {
        //ふきだし
        ShowBalloon(Balloon_DamageList);

        // A 0-damage hit on a player attack unit keeps its running attack; any other hit cancels it.
        if (CType == 1 && AType == 2 && Damage == 0) {
        } else {
            // Cancelling clears IsAttack so the next trigger or physics step can start a new
            // attack after the damage time.
            IsAttack = false;
            ResetCoroutine(CoroutineAttack01);
            ResetCoroutine(CoroutineSkillAttack01);
        }

        Hp = Hp - Damage;

        // Only enemies are removed at 0 HP. Player HP goes on falling and is only reported through
        // ChangeHPSP.
        if (Hp <= 0 && CType == 2) //HP 0 で敵は消滅
        {
            UnitDown();
            // WaitForSeconds(0) resumes on a later frame and the method keeps going, so a downed
            // enemy still runs the damage branch below.
            yield return new WaitForSeconds(0);
        }

        // A hit during the damage time only plays the sound and reports HP. It does not restart
        // the animation or make the stun longer.
        if (IsDamage == true) //もうすでにダメージを受けていたらモーション止める
        {
            if (CType == 1) //プレイヤーのダメージ処理  ダメージ表示のみで実際のプレイヤーのダメージはNpc側が処理
            {
                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
                if (Puzzle != null) { Puzzle.GetComponent<Puzzle>().ChangeHPSP(PType, 1, Hp, -Damage); } //HPSP増減処理
            }

            yield return new WaitForSeconds(0);
        }
        else //動作止める
        {
            IsDamage = true;
            GetComponent<Animator>().SetTrigger("Damage");

            if (CType == 1) //プレイヤーのダメージ処理  ダメージ表示のみで実際のプレイヤーのダメージはnpc側が処理
            {
                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
                if (Puzzle != null) { Puzzle.GetComponent<Puzzle>().ChangeHPSP(PType, 1, Hp, -Damage); }//HPSP増減処理
            }

            // IsDamage blocks movement in FixedUpdate and new attacks in OnTriggerStay2D for
            // DamagedTime seconds.
            yield return new WaitForSeconds(DamagedTime);

            IsDamage = false;
        }
    }

    /*=====================通常攻撃系===============================*/
    //：敵用処理：射撃タイプ
    private IEnumerator ShotAttack() {
        // The first wait is shortened by MarginTime so the shot keeps pace with a unit that
        // appeared late.
        yield return new WaitForSeconds(AttackInterval - MarginTime);

        this.gameObject.GetComponent<Animator>().SetTrigger("Attack");
        yield return new WaitForSeconds(AE01_DispStart);

        // If the unit was hit or downed during the wind-up, it fires no shot and IsAttack stays
        // true.
        if ((!IsDamage) && (!IsDown)) //ダメージを受けている途中ではない
        {
            GameObject _attack = Instantiate(AttackEffect01, new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y), Quaternion.identity);
            _attack.GetComponent<AttackEffect>().PType = PType;
            _attack.GetComponent<AttackEffect>().MoveStartPos();
            _attack.GetComponent<AttackEffect>().FlgActive = true;
            Destroy(_attack, AE01_DispTime);

            if (CType == 2 && AType == 2) //アタックタイプかつ敵
            {
                AttackCount = AttackCount - 1;
            }

            //攻撃後の時間
            yield return new WaitForSeconds(AttackInterval);
            IsAttack = false;

            // Example: with AttackCount 2, the second shot brings it to 0. The unit then stops
            // attacking, turns around and walks back at MoveSpeed -5 until MoveChara downs it off
            // screen.
            if (CType == 2 && AType == 2 && AttackCount <= 0) //アタックタイプ以下の終了
            {
                AttackCount = -1;
                MoveSpeed = -5;
                this.gameObject.transform.localScale = new Vector2(-this.gameObject.transform.localScale.x, this.gameObject.transform.localScale.y);
            }
        }
    }

    //：Unit用：直接攻撃
    private IEnumerator DirectAttack() {
        // Pass-through units wait one attack interval, less MarginTime, before they leap.
        yield return new WaitForSeconds(AttackInterval - MarginTime);

        if (Puzzle != null) {
            this.gameObject.GetComponent<Animator>().SetTrigger("Attack");

            if ((!IsDamage) && (!IsDown)) //ダメージを受けている途中ではない
            {
                this.gameObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                this.gameObject.GetComponent<Rigidbody2D>().gravityScale = 100;
                // The leap goes forward along PType with a spin. The fall ends through the trigger
                // checks or UnitDown.
                this.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(34000 * PType, 47000));
                this.gameObject.GetComponent<Rigidbody2D>().AddTorque(-100f * PType);
            }
        }
    }

    //：Unit用：通常攻撃
    private IEnumerator Attack01() {

        // This coroutine is stored in CoroutineAttack01 so that damage or a skill can stop it part
        // way through.
        this.gameObject.GetComponent<Animator>().SetTrigger("Attack");
      
        //ふきだし
        ShowBalloon(Balloon_Attack01List);

        yield return new WaitForSeconds(AE01_DispStart);

        // A hit or fall during the wind-up cancels the effect and ends the attack.
        if ((!IsDamage) && (!IsDown)) //ダメージを受けている途中ではない
        {

            GameObject _attack = Instantiate(AttackEffect01, new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y), Quaternion.identity);
            _attack.GetComponent<AttackEffect>().PType = PType;
            _attack.GetComponent<AttackEffect>().MoveStartPos();
            _attack.GetComponent<AttackEffect>().FlgActive = true;
            Destroy(_attack, AE01_DispTime);

            //攻撃後の時間
            yield return new WaitForSeconds(AttackInterval);
        }
        // This runs whether or not the effect fired, so a cancelled wind-up still frees the
        // character for its next attack.
        IsAttack = false;
    }

    /*======================スキル系=========================*/

    //: スキル攻撃キック
    public void SkillAttack01() {

        // Stops a running normal attack and skill so the new skill takes over.
        ResetCoroutine(CoroutineAttack01);
        ResetCoroutine(CoroutineWaitDamage);
        ResetCoroutine(CoroutineSkillAttack01);
        CoroutineSkillAttack01 = SkillAttack01Col();
        StartCoroutine(CoroutineSkillAttack01);
    }

    //スキル攻撃キック
    public IEnumerator SkillAttack01Col() {

        this.gameObject.GetComponent<Animator>().SetTrigger("Skill");
        //ふきだし
        ShowBalloon(Balloon_Skill01List);

        // Clearing IsDamage lets a skill fire even while a damage reaction is running.
        IsAttack = true;
        IsDamage = false;

        yield return new WaitForSeconds(SE01_DispStart);

        if ((!IsDamage) && (!IsDown)) //ダメージを受けている途中ではない
        {

            GameObject _SkillEffect = Instantiate(SkillEffect01, new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y), Quaternion.identity);
            _SkillEffect.GetComponent<AttackEffect>().PType = PType;
            _SkillEffect.GetComponent<AttackEffect>().MoveStartPos();
            _SkillEffect.GetComponent<AttackEffect>().FlgActive = true;
            Destroy(_SkillEffect, SE01_DispTime);

            // The optional sub-effect is only placed. It gets no side or active flag.
            if (SkillEffect01_Sub)
            {
                GameObject _SkillEffect_Sub = Instantiate(SkillEffect01_Sub, new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y), Quaternion.identity);
                _SkillEffect_Sub.GetComponent<AttackEffect>().MoveStartPos();
                Destroy(_SkillEffect_Sub, SE01_DispTime);
            }

            GetComponent<AudioSource>().PlayOneShot(Skill01_SE);

            //攻撃後の時間
            yield return new WaitForSeconds(AttackInterval - SE01_DispStart);
        }
        IsAttack = false;
    }

    /*====================必殺系==============================*/
    //: 必殺
    public void SSkillAttack() {
        // The SSkill bool is set here and is not cleared in this class.
        this.gameObject.GetComponent<Animator>().SetBool("SSkill", true);
        //ふきだし
        ShowBalloon(Balloon_SSkillList);

        // Both special-skill effects are placed at the world origin, not at the character, and are
        // mirrored by PType for player two.
        GameObject _SF = Instantiate(SSkillEffect_F, new Vector3(0, 0), Quaternion.identity);
        GameObject _SB = Instantiate(SSkillEffect_B, new Vector3(0, 0), Quaternion.identity);
        _SF.transform.localScale = new Vector2(_SF.transform.localScale.x * PType, _SF.transform.localScale.y);
        _SB.transform.localScale = new Vector2(_SB.transform.localScale.x * PType, _SB.transform.localScale.y);

        Destroy(_SF, SSE_DispEnd);
        Destroy(_SB, SSE_DispEnd);
        GetComponent<AudioSource>().PlayOneShot(SSkill_SE);
    }

    // コルーチンを再初期化するメソッド
    public void ResetCoroutine(IEnumerator _coroutine) {
        // Stops the given coroutine when it is not null. A null argument does nothing.
        if (_coroutine != null) {
            StopCoroutine(_coroutine);
        }
        _coroutine = null;
    }


    //表情切り替え
    public void ShowBalloon(List<string> Word) {
        // Only player characters show balloons, and an empty list shows nothing.
        if (CType == 1 && Word.Count != 0)
        {
            // P01Balloon and P02Balloon are shared per side, so the previous text coroutine is
            // stopped before a new one starts.
            ResetCoroutine(CoroutineBalloon);
            CoroutineBalloon = ChangeBalloon(Word[Lang]);
            StartCoroutine(CoroutineBalloon);
        }
    }

    //表情切り替えと表示切り替え
    public IEnumerator ChangeBalloon(string Word) {
        // The balloon stays visible for 0.8 s and is then hidden.
        Balloon.SetActive(true);
        Balloon.GetComponentInChildren<Text>().text = Word;

        yield return new WaitForSeconds(0.8f);

        Balloon.SetActive(false);
    }

    public void DestroyCharacter() {


        Destroy(gameObject);
    }


    void OnDestroy()
    {
        if (CType == 1)
        {
            // Only player characters free unused Resources assets when they are destroyed, such as
            // the skill prefabs loaded in Awake.
            Resources.UnloadUnusedAssets();
        }
    }


    /* Start Position Set*/
    public void MoveStartPos(int type) {
        PType = type;

        // The layer set here decides which objects this character's colliders meet.
        if (PType == 1) { gameObject.layer = LayerMask.NameToLayer("Player01"); }
        else { gameObject.layer = LayerMask.NameToLayer("Player02"); }

        if (Puzzle == null) { Puzzle = GameObject.FindGameObjectWithTag("Puzzle"); }

        float getY = gameObject.transform.position.y;

        //親等の設定

        gameObject.transform.parent = Puzzle.GetComponent<Puzzle>().AllUnits.transform;
        this.gameObject.transform.localScale = new Vector2(this.gameObject.transform.localScale.x * PType, this.gameObject.transform.localScale.y);

        //y座標によって優先度を調整
        if (getY <= -205)
        {
            // Characters lower on screen get a higher sorting order. Example: y = -300 gives 800,
            // and y = -100 gives 0.
            GetComponent<SpriteRenderer>().sortingOrder = 500 - (int)getY;
        }
        else
        {
            GetComponent<SpriteRenderer>().sortingOrder = -100 - (int)getY;
        }


        //連番取得
        for (int i = 0; i < Puzzle.GetComponent<Puzzle>().Battle.GetComponent<Battle>().UnitList.Count;i++)
        {
            // Uindex becomes the last position in Battle.UnitList whose prefab has the same
            // CIndex. If none matches, it keeps its current value.
            if (CIndex == Puzzle.GetComponent<Puzzle>().Battle.GetComponent<Battle>().UnitList[i].GetComponent<CharacterSet>().CIndex)
            {
                Uindex = i;
            }
        }
        
        //出現位置に移動
        float MarT = Puzzle.GetComponent<Puzzle>().Battle.GetComponent<Battle>().OnLineTime - SummonTime; //遅延利用調整

        Vector2 pos = gameObject.transform.position;
        // Moves the start position forward by the delay times MoveSpeed. Example: a 0.5 s delay,
        // MoveSpeed 4 and PType -1 move it 2 units left.
        pos.x = pos.x + MarT * MoveSpeed * PType;
        this.gameObject.transform.position = pos;
        
        //出現したら動けるようにする
        FlgActive = true; 
    }

    /*=====================　ネットワーク　====================================*/
    public override void OnStartClient()
    {
        base.OnStartClient();

        float getX = gameObject.transform.position.x;

        // Characters spawned right of x = 0 belong to player two. Those at 0 or to the left belong
        // to player one.
        if (getX > 0)
        {
            MoveStartPos(-1);
        }
        else
        {
            MoveStartPos(1);
        }
    }
}
