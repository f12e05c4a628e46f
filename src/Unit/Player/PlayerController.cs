/*
 * Turns keyboard input into movement, jump, dash, combo attacks, form switching and devour, and
 * keeps the HUD slider and mark toggles in step. Each Update zeroes z and xInput, refreshes the
 * HUD and stops if dead. It then turns experience into mark slots up to seven, ticks the switch
 * and dash timers and runs base.Update. Last, it reads keys unless the game is paused or a switch
 * is in progress. Attack events damage units in meleeTriggerEnter and collect experience, and
 * collisions with ground reset the jump count.
 */
using Manager;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Util;

namespace Unit.Player
{
    /// <summary>
    /// 角色控制类，主要管理角色的移动、跳跃、冲刺、攻击、吸收等操作
    /// </summary>
    public sealed class PlayerController : BaseUnitController
    {
        #region Property

        /// <summary>
        /// True for the melee form; copied into isMelee each Update and flipped by SwitchState.
        /// </summary>
        private bool _currentState;

        // 当前攻击次数，用于连招阶段
        private int _currentAttackTime;

        [Space] [Header("Player Property")]
        public Sprite meleeSprite;        // 近战状态下使用的角色图像
        public RuntimeAnimatorController meleeAnimatorController;

        public Sprite rangedSprite;        // 远程状态下使用的角色图像
        public RuntimeAnimatorController rangedAnimatorController;

        public float devourCooldown;      // 吸收冷却时间

        /// <summary>
        /// 达到下一次升级需要的EXP数量
        /// </summary>
        public int needExp;

        /// <summary>
        /// 当前拥有的EXP数量
        /// </summary>
        [HideInInspector]
        public int currentExp;
        
        /// <summary>
        /// 角色当前最大跳跃次数，可以随着 Buff 增加
        /// </summary>
        public int maxJumpTime;
        
        /// <summary>
        /// 角色 Mark 衍生物的伤害值
        /// </summary>
        public float markDamage;
        
        /// <summary>
        /// 升级需要的EXP每次增加量
        /// </summary>
        public int levelInterval;

        /// <summary>
        /// Caps maxMarkStacks and sizes MarksT, so Marks must not hold more entries than this.
        /// </summary>
        private const int LevelMax = 7;

        #endregion

        [Space] [Header("HUD")]
        // 当前是否在切换状态
        private bool _nowChanging;

        private bool _isLoaded;

        /// <summary>
        /// _exited becomes true on the first collision exit and is not cleared in this class. Until
        /// then, OnCollisionStay2D arms _canTest whenever IsGrounded is false.
        /// </summary>
        private bool _exited;
        private bool _canTest;

        // 生命条
        public GameObject HP;

        private Slider _hp;

        // 展示 Mark 层数的一组图片节点的父节点
        public GameObject Mark;

        // Toggle数组
        public GameObject[] Marks;

        private Toggle[] MarksT;

        // 近战攻击特效
        public GameObject slash;

        /// <summary>
        /// _Timer measures the switch lockout, which clears at 1 second. _dashTimer counts up while
        /// _cannotDash and unlocks the dash once it passes _dashInterval.
        /// </summary>
        private float _Timer;
        private float _dashTimer;

        // 是否处于 Dash 冷却状态
        private bool _cannotDash;
        /// <summary>
        /// When true, the next J press starts a combo; when false, J only clears NeedBuffer.
        /// </summary>
        private bool _isFirstAttack = true;

        // 玩家冲刺的冷却时间
        private float _dashInterval = 2f;

        public override void Start()
        {
            base.Start();
            if (!_isLoaded)
            {
                _isLoaded = true;
            }

            // BaseUnit becomes this object's Player component before its generator and animator
            // are used.
            BaseUnit = GetComponent<Player>();

            _currentState = true;
            BaseUnit.bulletGenerator.source = transform;
            BaseUnit.animator.runtimeAnimatorController = meleeAnimatorController;
            // Starts in melee form with every unlocked stack filled. The switch time is read from
            // the clip named ChangeState, so the melee controller must contain one.
            PlayerRemainStacks = maxMarkStacks;

            // 从动画控制器获取切换状态的动画
            switchTime = BaseUnit.animator.runtimeAnimatorController.animationClips.Where(c => c.name.Equals("ChangeState")).FirstOrDefault().length;

            _hp = HP.GetComponentInChildren<Slider>();
            MarksT = new Toggle[LevelMax];
            for (var i = 0; i < Marks.Length; i++)
            {
                var it = Marks[i];
                it.SetActive(false);
                MarksT[i] = it.GetComponent<Toggle>();
            }
        }

        /// <summary>
        /// Hides every slot, shows the first maxMarkStacks, then ticks the first
        /// PlayerRemainStacks. For example, 4 unlocked with 2 remaining shows four slots with the
        /// first two on.
        /// </summary>
        private void UpdateHUD()
        {
            var currentHp = currentHealthPoint / maxHealthPoint;
            _hp.value = currentHp;

            // 关掉所有 Mark，不做状态的存储/删除
            for (var i = 0; i < Marks.Length; ++i)
                Marks[i].SetActive(false);

            // 开启等级可提供数量的 Mark
            for (var i = 0; i <= maxMarkStacks - 1; ++i)
                Marks[i].SetActive(true);

            // 开启role当前拥有数量的 Mark
            var stacksRemain = PlayerRemainStacks;
            for (var i = 0; i < Marks.Length; ++i)
            {
                if (stacksRemain > 0)
                {
                    MarksT[i].isOn = true;
                    --stacksRemain;
                }
                else
                    MarksT[i].isOn = false;
            }
        }

        protected override void Update()
        {
            // 约束Z轴
            transform.position =
                new Vector3(transform.position.x, transform.position.y, 0f);
            // 无输入
            xInput = 0;
            // Runs before the isAlive check, so the HUD keeps updating after death.
            UpdateHUD();
            if (!isAlive) return;

            // 切换状态等待
            if (_nowChanging)
                if (_Timer < 1f)
                    _Timer += Time.deltaTime;
                else
                {
                    // The lockout ends after about one second, or sooner through ChangeOver.
                    _nowChanging = false;
                    _Timer = 0f;
                }

            // needExp 0 means the level cap was reached, which turns this block off.
            if (needExp != 0)
            {
                // Each pass spends needExp, raises it by levelInterval, adds a slot and grows
                // levelInterval by 1. For example, 27 exp with needExp 10 and interval 5 levels
                // twice, leaving 2 exp, needExp 21 and interval 7.
                while (currentExp >= needExp)
                {
                    // 最进行 EXP - 交接
                    currentExp -= needExp;
                    // 调整所需 EXP
                    needExp += levelInterval;
                    // 升级！
                    maxMarkStacks++;
                    AudioManager.instance.PlayLevelUpSound();
                    levelInterval++;
                }

                // The loop may overshoot the cap; clamping and zeroing needExp end leveling.
                if (maxMarkStacks > LevelMax)
                {
                    maxMarkStacks = LevelMax;
                    needExp = 0;
                }
            }


            isMelee = _currentState;
            currentAttackTime = _currentAttackTime;

            // 更新冲刺的冷却时间
            if (_cannotDash)
            {
                if (_dashInterval < _dashTimer)
                {
                    _dashTimer = 0;
                    _cannotDash = false;
                }
                else
                    _dashTimer += Time.deltaTime;
            }

            // 键盘ESC键开启暂停
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PauseGame();
            }

            base.Update();

            // Nothing moves while paused. During a switch lockout only Movement runs, and because
            // xInput was zeroed at the top, the player stands still.
            if (!GameManager.Instance.GetIsPaused())
            {
                if (!_nowChanging)
                {
                    MovementInputGetter();
                    if (Input.GetKeyDown(KeyCode.LeftShift))
                    {
                        Dash();
                    }

                    if (Input.GetKeyDown(KeyCode.J))
                    {
                        PlayerAttack();
                    }

                    if (Input.GetKeyDown(KeyCode.Tab))
                    {
                        SwitchState();
                    }

                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        Jump();
                    }

                    if (Input.GetKeyDown(KeyCode.K) && !nowDevourCooldown)
                    {
                        Devour();
                    }
                }

                // 移动
                Movement();
            }

            // 为buffer准备的逻辑
            if (BaseUnit.animator.GetCurrentAnimatorClipInfo(0).Length == 0)
            {
                return;
            }

            // The combo resets to Attack0 on an Idle or Jump clip, or on an Attack clip whose name
            // contains plus.
            if (BaseUnit.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Idle") ||
                BaseUnit.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Jump") ||
                (BaseUnit.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Attack") &&
                 BaseUnit.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("plus")))
            {
                _currentAttackTime = 0;
                _isFirstAttack = true;
            }
        }

        private void MovementInputGetter()
        {
            // D takes priority over A, and each also sets the facing.
            if (Input.GetKey(KeyCode.D))
            {
                xInput = 1;
                ChangeNowFacingRight(true);
            }
            else if (Input.GetKey(KeyCode.A))
            {
                xInput = -1;
                ChangeNowFacingRight(false);
            }
            else
                xInput = 0;
        }

        private void PlayerAttack()
        {
            // A new combo forces Attack plus the current index, so Attack0 or Attack1.
            if (_isFirstAttack)
            {
                BaseUnitAnimator.ForcePlayAnimation("Attack" + _currentAttackTime);

                _isFirstAttack = false;
            }
            else
            {
                // 播放关闭的动画
                BaseUnit.animator.SetBool(NeedBuffer, false);
            }
        }

        // 使动画能够继续
        private void SetBufferTrue()
        {
            // Toggles the combo index between 0 and 1, so the next forced attack uses the other
            // clip.
            BaseUnit.animator.SetBool(NeedBuffer, true);
            _currentAttackTime = _currentAttackTime == 0 ? 1 : 0;
        }

        /// <summary>
        /// 攻击动画事件：mask 为 0 时近战攻击，为 1 时发射子弹
        /// </summary>
        protected override void AttackAnimEvent(int mask)
        {
            // The melee sound plays for either mask.
            base.AttackAnimEvent(mask);
            AudioManager.instance.PlayPlayerMeleeAttackSound();

            if (mask == 0)
            {
                for (var i = meleeTriggerEnter.Count - 1; i >= 0; i--)
                {
                    var target = meleeTriggerEnter[i];
                    var boss = target.GetComponent<Boss.Boss>();
                    if (boss != null)
                    {
                        // A Boss ends the pass. If it is invincible nothing happens; otherwise it
                        // gives boss._marks experience and takes combo damage, and later entries
                        // are not hit on that swing.
                        if (boss.invincible) return;
                        currentExp += boss._marks;
                        boss.TakeDamageMelee(meleeAttackDamage[_currentAttackTime]);
                        Instantiate(slash, target.transform.position, target.transform.rotation);
                        return;
                    }

                    var baseController = target.GetComponent<BaseUnitController>();
                    // 目标身上的 Mark 层数提供额外伤害
                    var extraDamage = baseController.enemyCurrentStacks * markDamage;
                    var damageInfo = DamageInfo.DamageInfoConstructor(gameObject.transform,
                        EDamageSource.MeleeAttack, meleeAttackDamage[_currentAttackTime] + extraDamage);
                    baseController.DealDamage(damageInfo);
                    // CurrentStacksMask becomes experience and is then cleared, so it is collected
                    // once.
                    currentExp += baseController.CurrentStacksMask;
                    baseController.CurrentStacksMask = 0;
                    Instantiate(slash, target.transform.position, target.transform.rotation);
                }
            }

            if (mask == 1)
            {
                Instantiate(BaseUnit.bullet, BaseUnit.shootWindow.position, BaseUnit.shootWindow.rotation,
                    BaseUnit.projectileCollection);
            }
        }

        protected override void PostBeHit(DamageInfo damageInfo)
        {
            base.PostBeHit(damageInfo);
        }

        protected override void BeHit(DamageInfo damageInfo)
        {
            base.BeHit(damageInfo);
        }

        protected override void ChangeCooldown(float percent)
        {
            base.ChangeCooldown(percent);
            // Shortens the devour timer by the same fraction, so percent 0.25 takes 8 seconds to
            // 6.
            devourTimer -= devourTimer * percent;
        }

        /// <summary>
        /// 切换角色的攻击方式 
        /// </summary>
        private void SwitchState()
        {
            // Sprite and controller are picked before _currentState flips, so they belong to the
            // new form.
            AudioManager.instance.PlaySwitchStateSound();
            BaseUnit.spriteRenderer.sprite = _currentState ? rangedSprite : meleeSprite;
            BaseUnitAnimator.ForceStopAnything();
            BaseUnit.animator.runtimeAnimatorController = _currentState ? rangedAnimatorController : meleeAnimatorController;

            BaseUnitAnimator.ForcePlayAnimation("ChangeState");
            _isFirstAttack = true;
            _currentState = !_currentState;
            _nowChanging = true;
        }

        public void ChangeOver()
        {
            _nowChanging = false;
            _Timer = 0;
        }

        /// <summary>
        /// 玩家冲刺操作
        /// </summary>
        private void Dash()
        {
            // The cooldown starts on every accepted press, but force applies only with horizontal
            // input, in the facing direction.
            if (_cannotDash)
            {
                return;
            }

            _cannotDash = true;
            AudioManager.instance.PlayDashSound();

            if (xInput != 0)
            {
                // dash方向现在由人物方向控制
                Rigidbody.AddForce(new Vector2(nowFacingRight ? dashPower : -dashPower, 0f));
            }
        }

        private void DashOver()
        {
        }

        private void Devour()
        {
            // Each body is destroyed and grants one stack. The cooldown starts only if a body was
            // present.
            for (var i = devourTriggerEnter.Count - 1; i >= 0; i--)
            {
                nowDevourCooldown = true;
                devourTimer = devourCooldown;

                Destroy(devourTriggerEnter[i]);

                AddStacks(1);
            }

            devourTriggerEnter.Clear();
        }

        private void Jump()
        {
            // The sound plays even when no jump happens. An air jump needs currentJumpTime below
            // maxJumpTime and canSpell, so maxJumpTime 2 allows one.
            AudioManager.instance.PlayPlayerJumpSound();

            // 如果目前在空中，检测是否还能继续跳跃
            if (nowJumping)
            {
                if (currentJumpTime < maxJumpTime)
                    if (canSpell)
                    {
                        BaseUnitAnimator.ForcePlayAnimation("JumpStart");
                        Rigidbody.velocity = new Vector2(Rigidbody.velocity.x, jumpPower);
                        currentJumpTime++;
                    }
            }
            // 否则检测，有可能在边界上，要播放跳跃动画
            else
            {
                isGrounded = false;
                nowJumping = true;
                BaseUnitAnimator.ForcePlayAnimation("JumpStart");
                Rigidbody.velocity = new Vector2(Rigidbody.velocity.x, jumpPower);
                currentJumpTime++;
            }
        }

        #region GAME_PAUSE

        // 游戏暂停
        private void PauseGame()
        {
            if (!GameManager.Instance.GetIsPaused())
                GameManager.Instance.Pause();
            else
                GameManager.Instance.Unpause();
        }

        #endregion

        /// <summary>
        /// 角色碰撞检测 - 进入碰撞
        /// </summary>
        /// <param name="other">碰撞器信息</param>
        private void OnCollisionEnter2D(Collision2D other)
        {
            // 碰撞到地面，重置跳跃状态
            if (other != null
                && other.transform.GetComponentInChildren<Environment.Ground>() != null
                && IsGrounded())
            {
                // Landing on Ground while IsGrounded holds resets the jump count.
                nowJumping = false;
                currentJumpTime = 0;
                isGrounded = true;
            }
        }

        private void OnCollisionStay2D(Collision2D other)
        {
            // Two landing paths: one armed by _canTest before any exit, and one for ground contact
            // while isGrounded is still false.
            if (!_exited)
                if (!IsGrounded())
                    _canTest = true;
            if (_canTest
                && other != null
                && other.transform.GetComponentInChildren<Environment.Ground>() != null
                && IsGrounded())
            {
                nowJumping = false;
                currentJumpTime = 0;
                isGrounded = true;
                _canTest = false;
            }

            if (other != null
                && other.transform.GetComponentInChildren<Environment.Ground>() != null
                && !isGrounded
                && IsGrounded())
            {
                nowJumping = false;
                currentJumpTime = 0;
                isGrounded = true;
                _canTest = false;
            }
        }

        // 碰撞退出
        private void OnCollisionExit2D(Collision2D other)
        {
            _exited = true;
        }

        /// <summary>
        /// 播放角色的死亡动画并结束游戏
        /// </summary>
        /// <param name="damageInfoSourceType"></param>
        protected override void Death(EDamageSource damageInfoSourceType)
        {
            // Skips base.Death. Setting isAlive false makes Update stop before reading input.
            BaseUnitAnimator.ForcePlayAnimation("Die");
            isAlive = false;
            GameManager.Instance.GameOver();
        }

        #region CONTEXT_MENU

        [ContextMenu("StartDevourCooldown")]
        private void StartDevourCooldown()
        {
            nowDevourCooldown = true;
            devourTimer = devourCooldown;
        }

        [ContextMenu("TestSave")]
        private void TestSave()
        {
            // Editor test: writes a sample SaveObj to ./save through FileStreamWithJson, and
            // TestLoad reads it back.
            SaveObj obj = new SaveObj((float)1.00000000234e8, 1, 1, 1, 1, 1, 1);
            Debug.Log(obj);
            FileStreamWithJson.Save("./save", obj);
        }

        [ContextMenu("TestLoad")]
        private void TestLoad()
        {
            SaveObj obj = FileStreamWithJson.Load("./save");
            Debug.Log(obj.ToString());
            Debug.Log(TimeTransfer.TimeFormat(obj.CurrentGameTime));
        }

        [ContextMenu("TestDeath")]
        private void TestDeath()
        {
            GameManager.Instance.GameOver();
        }
        #endregion
    }
}
