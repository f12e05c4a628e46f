/*
 * Runs one enemy's AI as a per-frame state machine. Update dispatches on currentState to the Idle,
 * Chase, Engage or Death handler, and each handler sets xInput and calls Movement. Idle alternates
 * random pauses and walks until SearchEnemy sees the player. Chase steers toward the player and,
 * after maxChasingRange of net travel, drops it and walks home invincible. Engage plays a Wearing
 * windup, attacks, then waits out attackWait. Death spawns drops and destroys the head UI, and
 * DeathLogic destroys the object after deathTime.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Util;

namespace Unit.Enemy
{
    /// <summary>
    /// 敌人AI控制类，负责敌人的状态切换(Idle、Chase、Engage)以及面向玩家，每个敌人都有独立的AI
    /// </summary>
    public class EnemyController : BaseUnitController
    {
        // 敌人自己的 AI 行为模式
        public State currentState;

        // 怪物离开中心后返回的速度
        public float recoverSpeed;

        // 怪物水平方向的视野范围，超出则发现不了玩家
        public float seeSight;

        // 怪物与玩家进入交战的距离
        public float chaseRange;

        // 角色不再追击导致的怪物归中的距离
        public float maxChasingRange;

        // 怪物最初位置
        public Vector3 originalPosition;

        // 角色的位置
        public Transform playerTransform;

        // 上一帧怪物的位置
        public Vector3 previousPosition;

        // 怪物累计追击的距离
        public float currentChasingRange;

        // 怪物 IDLE 状态下的最大游荡时间
        public float maxIdleFloat;

        // 怪物 IDLE 状态下剩余的移动时间
        public float idleMove;

        // 朝向随机移动(1 正向 右，-1 负向 左）
        public int idleDirection;

        /// <summary>
        /// True while an idle walk runs, with idleMove counting down; false while pausing, with
        /// _curMoveWaiting counting down. IdleLogic flips it when the running timer reaches zero.
        /// </summary>
        public bool moveFlip;

        // 怪物攻击冷却时间
        public float attackWait;

        /// <summary>
        /// Update lowers this only while it is non-negative, so it settles just below zero.
        /// EngageLogic needs it negative, and from 0 it goes negative on the first Update, so an
        /// attack can begin at once.
        /// </summary>
        private float _curAttackWait;

        // 怪物移动时间间隔
        public float moveWaiting;

        private float _curMoveWaiting;

        /// <summary>
        /// Set to deathTime by Death and counted down by DeathLogic, which destroys the object once
        /// it is zero or less.
        /// </summary>
        private float _deathTimer;
        public float deathTime;

        // 血条
        public GameObject healthBarUI;
        // Mark 堆叠标记
        public GameObject stackUI;

        public float headOffset = 1.3f;

        /// <summary>
        /// Filled in Start from stackUI's children into seven slots; UpdateHealthBar switches on
        /// the first enemyCurrentStacks of them.
        /// </summary>
        public Transform[] Mark;

        /// <summary>
        /// Windup progress. 0 means no windup is running, and only then can Engage fall back to
        /// Chase.
        /// </summary>
        public float _wearingTimer;

        // 怪物蓄力时间
        public float wearingTime;

        // 血条 Slider
        private Slider _healthBarSlider;
        public Camera UIC;

        public override void Start()
        {
            base.Start();
            Mark = new Transform[7];
            // Replaces the prefab reference with a clone under the UICollection object that keeps
            // its world position, then shrinks it to a hundredth of its scale; the mark panel
            // below gets the same treatment.
            healthBarUI = Instantiate(healthBarUI, GameObject.FindWithTag("UICollection").transform, true);
            healthBarUI.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            stackUI = Instantiate(stackUI, GameObject.FindWithTag("UICollection").transform, true);
            stackUI.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            // 初始化血条 Active
            healthBarUI.SetActive(false);
            stackUI.SetActive(false);
            // 初始化血条
            _healthBarSlider = healthBarUI.GetComponentInChildren<Slider>();
            healthBarUI.transform.localPosition += new Vector3(0f, headOffset, 0f);
            stackUI.transform.localPosition += new Vector3(0f, 0f, 0f);
            UIC = GameObject.FindWithTag("UIC").GetComponent<Camera>();
            for (var i = 0; i < stackUI.transform.childCount; ++i)
            {
                Mark[i] = stackUI.transform.GetChild(i);
                Mark[i].gameObject.SetActive(false);
            }

            // Needs an object tagged Player. playerTransform keeps the player while HateTarget is
            // cleared for the walk home, so ChaseLogic can restore it and PostBeHit still finds
            // it.
            HateTarget = GameObject.FindWithTag("Player").transform;
            playerTransform = HateTarget;
            originalPosition = transform.position;

            BaseUnit.bulletGenerator.target = HateTarget;
        }
        
        /// <summary>
        /// Places the bar headOffset above the pivot and the mark panel one unit right and half a
        /// unit up, in world space. Each part is skipped once its UI is destroyed, since Unity's ==
        /// null is true for destroyed objects.
        /// </summary>
        private void UpdateHealthBarPosition()
        {
            if (healthBarUI != null && UIC != null)
            {
                var pos = transform.position + new Vector3(0, headOffset, 0);
                healthBarUI.transform.position = pos;
            }

            if (stackUI != null && UIC != null)
            {
                var pos = transform.position + new Vector3(1, 0.5f, 0);
                stackUI.transform.position = pos;
            }
        }

        // 更新血条
        private void UpdateHealthBar()
        {
            if (healthBarUI == null || stackUI == null)
            {
                return;
            }
            if (_healthBarSlider != null)
            {
                var currentHp = currentHealthPoint / maxHealthPoint;
                _healthBarSlider.value = currentHp;
            }

            if (enemyCurrentStacks > 0)
            {
                // Shows the first enemyCurrentStacks slots; for example, 3 stacks shows Mark[0] to
                // Mark[2]. Slots are only switched on here.
                for (var i = 0; i < enemyCurrentStacks; ++i)
                {
                    Mark[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Faces the way xInput points and sets horizontal velocity from it while keeping vertical
        /// velocity. If layer 0 reports no clip, velocity is left as it was.
        /// </summary>
        protected override void Movement()
        {
            if (xInput == 1)
            {
                ChangeNowFacingRight(true);
            }
            else if (xInput == -1)
            {
                ChangeNowFacingRight(false);
            }
            else
                xInput = 0;
            // 如果是在 attacking 的 BaseUnit.clip 中
            if (BaseUnit.animator.GetCurrentAnimatorClipInfo(0).Length != 0)
            {
                // Inside a clip whose name contains Attack, speed is scaled down: maxSpeed 4,
                // attackingSlowCoefficient 0.5 and xInput -1 give -2 instead of -4.
                BaseUnit.rigidBody.velocity = BaseUnit.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains("Attack") ?
                    new Vector2(maxSpeed * attackingSlowCoefficient * xInput, BaseUnit.rigidBody.velocity.y) :
                    new Vector2(maxSpeed * xInput, BaseUnit.rigidBody.velocity.y);
            }
        }

        // 只在受到攻击时显示血量
        private void ShowHealthBarOnDamage()
        {
            if (healthBarUI == null || stackUI == null)
            {
                return;
            }
            // The bar appears once health falls below maximum, and the mark panel appears only
            // while stacks remain.
            healthBarUI.SetActive(currentHealthPoint < maxHealthPoint);
            stackUI.SetActive(enemyCurrentStacks > 0);
        }

        /// <summary>
        /// 敌人 AI 的切换逻辑可能耦合在了一起，不太容易修改
        /// </summary>
        protected override void Update()
        {
            base.Update();
            // Clears force accumulated on the rigidbody before this frame's state logic runs.
            BaseUnit.rigidBody.totalForce = Vector2.zero;
            UpdateHealthBar();

            if (_curAttackWait >= 0)
            {
                _curAttackWait -= Time.deltaTime;
            }

            // One handler runs per frame, and a state change made inside it takes effect on the
            // next frame.
            switch (currentState)
            {
                case State.Idle:
                    IdleLogic();
                    break;
                case State.Chase:
                    ChaseLogic();
                    break;
                case State.Engage:
                    EngageLogic();
                    break;
                case State.Death:
                    DeathLogic();
                    break;
            }

            // Recorded after the state logic so that ChaseLogic can compare it with the next
            // frame's position.
            previousPosition = transform.position;

            // Refreshed again after the state logic so the UI matches this frame's changes.
            UpdateHealthBar();
            UpdateHealthBarPosition();
            ShowHealthBarOnDamage();
        }


        // 怪物被消灭后的逻辑处理
        private void DeathLogic()
        {
            // With deathTime 0 or less, the object is destroyed on the first Death frame.
            if (_deathTimer > 0)
            {
                _deathTimer -= Time.deltaTime;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// 怪物在 Engage 状态下的逻辑
        /// </summary>
        private void EngageLogic()
        {
            // 进入 Engage 状态时暂时关闭 Movement
            xInput = 0;
            // Movement with xInput 0 stops horizontal motion and keeps the current facing.
            Movement();

            // 怪物脱战
            if (meleeTriggerEnter.Count == 0 && _wearingTimer == 0f)
            {
                // Leaves Engage only when meleeTriggerEnter is empty and no windup is running.
                // This is checked before the cooldown return, so the enemy can disengage while
                // cooling down.
                currentState = State.Chase;
            }

            if (_curAttackWait >= 0f)
                return;

            // On the first ready frame, this forces Wearing, grants superArmor and moves the timer
            // off 0. Later frames add deltaTime until the timer exceeds wearingTime; then the
            // enemy attacks, restarts the cooldown and resets the timer. With wearingTime 0.5 at
            // 60 fps, the attack comes about 31 frames in.
            if (_wearingTimer <= 0f)
            {
                BaseUnitAnimator.ForcePlayAnimation("Wearing");
                superArmor = true;
                _wearingTimer += Time.deltaTime;
            }
            else
            {
                if (_wearingTimer < wearingTime)
                {
                    _wearingTimer += Time.deltaTime;
                }
                // Wearing 动画已播完
                else if (_wearingTimer > wearingTime)
                {
                    if (isMelee)
                    {
                        MeleeAttack();
                        _curAttackWait = attackWait;
                    }
                    else
                    {
                        RangedAttack();
                        _curAttackWait = attackWait;
                    }

                    _wearingTimer = 0;
                }
            }
        }

        /// <summary>
        /// After the base attack, forces the Attack animation and ends the super armor from the
        /// windup. RangedAttack below does the same.
        /// </summary>
        protected override void MeleeAttack()
        {
            base.MeleeAttack();
            BaseUnitAnimator.ForcePlayAnimation("Attack");

            superArmor = false;
        }

        protected override void RangedAttack()
        {
            base.RangedAttack();
            BaseUnitAnimator.ForcePlayAnimation("Attack");
            superArmor = false;
        }

        /// <summary>
        /// Melee enemies damage each Player in meleeTriggerEnter with meleeAttackDamage[0]; ranged
        /// ones spawn BaseUnit.bullet at shootWindow. mask is only passed on to the base.
        /// </summary>
        protected override void AttackAnimEvent(int mask)
        {
            base.AttackAnimEvent(mask);
            AudioManager.instance.PlayMonsterAttackSound();

            if (isMelee)
            {
                // Walking backwards keeps the loop valid if entries are removed while it runs.
                // Objects without a Player component are skipped.
                for (var i = meleeTriggerEnter.Count - 1; i >= 0; i--)
                {
                    var baseController = meleeTriggerEnter[i].GetComponent<BaseUnitController>();
                    if (baseController.GetComponent<Player.Player>() == null) continue;

                    var damageInfo = DamageInfo.DamageInfoConstructor(gameObject.transform,
                        EDamageSource.MeleeAttack, meleeAttackDamage[0]);
                    baseController.DealDamage(damageInfo);
                }
            }
            else
            {
                Instantiate(BaseUnit.bullet, BaseUnit.shootWindow.position, BaseUnit.shootWindow.rotation,
                    BaseUnit.projectileCollection);
            }
        }

        /// <summary>
        /// 怪物在 Chase 状态下的逻辑
        /// </summary>
        private void ChaseLogic()
        {
            if (HateTarget == null)
            {
                // 怪物会返回原来的地方
                var offset = originalPosition.x - transform.position.x;
                // With no target the enemy heads home; an offset of exactly 0 picks left.
                xInput = offset > 0 ? 1 : -1;
            }
            else
            {
                // 计算玩家在怪物左侧还是右侧－－x 轴方向哒
                var offset = HateTarget.position.x - transform.position.x;
                xInput = offset > 0 ? 1 : -1;

                // 计算怪物追击玩家总共追击的范围，这样有一点好处（折返很离谱这一点就不好了）
                currentChasingRange += previousPosition.x - transform.position.x;
            }

            // 当怪物追击距离到达设定的最大值，并且它还在追击，让失败，怪物归位
            if (Mathf.Abs(currentChasingRange) >= maxChasingRange && HateTarget != null)
            {
                // Each frame with a target, previous minus current x is added to the sum, so
                // doubling back cancels: 3 units right then 1 left gives -2. Once its size reaches
                // maxChasingRange, the target is dropped, the enemy goes invincible and the sum
                // restarts.
                HateTarget = null;
                invincible = true;
                currentChasingRange = 0;
            }

            // LeftRightCheck may add a jump after this move if ground blocks either side.
            Movement();

            LeftRightCheck();

            // 怪物归位时，所在的地点距离它的原始位置非常近的时候（0.1 以内），怪物就会回到 Idle 状态
            if (HateTarget == null && Math.Abs(originalPosition.x - transform.position.x) <= 0.1)
            {
                // Once within 0.1 of home on x, the enemy returns to Idle with the player restored
                // as target and invincibility off.
                currentState = State.Idle;
                HateTarget = playerTransform;
                invincible = false;
            }

            // 怪物没有仇恨目标，就返回原始位置
            if (HateTarget == null)
                return;

            // 玩家进入攻击范围时进入交战状态
            if (Vector3.Distance(transform.position, HateTarget.position) <= chaseRange)
            {
                // Uses full 3D distance, so height difference counts toward chaseRange.
                currentState = State.Engage;
            }
        }

        /// <summary>
        /// 怪物在 Idle 状态下的逻辑
        /// </summary>
        private void IdleLogic()
        {
            // 主要是检测角色一开始的跌落
            if (Mathf.Abs(Rigidbody.velocity.y) > 0.1f)
                return;
            // Returns while vertical speed exceeds 0.1 and leaves xInput unchanged. NextDouble is
            // in [0, 1), so drawn times run from 0 up to just under their maxima.
            var rnd = new System.Random();
            if (moveFlip)
            {
                if (idleMove <= 0)
                {
                    _curMoveWaiting = (float)(moveWaiting * rnd.NextDouble());
                    moveFlip = false;
                }
                else
                {
                    idleMove -= Time.deltaTime;
                    xInput = idleDirection;
                }
            }
            else
            {
                if (_curMoveWaiting <= 0)
                {
                    // Reverses direction for each walk; with idleDirection at 0, the first walk
                    // goes right. On this frame, xInput keeps its previous value.
                    idleMove = (float)rnd.NextDouble() * maxIdleFloat;
                    // 产生左右正负方向
                    idleDirection = idleDirection > 0 ? -1 : 1;
                    moveFlip = true;
                }
                else
                {
                    _curMoveWaiting -= Time.deltaTime;
                    xInput = 0;
                }
            }
            
            Movement();

            LeftRightCheck();

            // SearchEnemy reads HateTarget, which Start sets and ChaseLogic restores before going
            // back to Idle.
            if (SearchEnemy())
            {
                currentState = State.Chase;
            }
        }

        /// <summary>
        /// 检测玩家是否进入怪物视野
        /// </summary>
        /// <returns></returns>
        private bool SearchEnemy()
        {
            // Box test: seeSight 6 sees a player 4 units right and 1.5 up, but not one 4 right and
            // 2.5 up.
            if (Mathf.Abs(transform.position.y - HateTarget.position.y) <= 2.0f &&
                Mathf.Abs(transform.position.x - HateTarget.position.x) <= seeSight)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the base reaction without calling it; a hit only sets canSpell.
        /// </summary>
        protected override void BeHit(DamageInfo damageInfo)
        {
            canSpell = true;
        }

        protected override void PostBeHit(DamageInfo damageInfo)
        {
            // Pushes the enemy away from the player, -0.2 when the player is to the right. It uses
            // playerTransform, so it works while HateTarget is null.
            float f = playerTransform.position.x > transform.position.x ? -0.2f : 0.2f;
            Rigidbody.AddForce(new Vector2(f, 0f));
            base.PostBeHit(damageInfo);
        }

        /// <summary>
        /// 左右检测是否有环境障碍物
        /// </summary>
        protected void LeftRightCheck()
        {
            // Rays start 0.1 beyond each side of the sprite, so width 1 at x 10 gives 9.4 and
            // 10.6. A Ground hit sets upward velocity jumpPower, but the first hit found while
            // airborne ends the whole check.
            var leftOrigin = new Vector2(transform.position.x - BaseUnit.spriteRenderer.size.x / 2 - 0.1f, transform.position.y);
            var rightOrigin = new Vector2(transform.position.x + BaseUnit.spriteRenderer.size.x / 2 + 0.1f, transform.position.y);

            Debug.DrawRay(leftOrigin, Vector2.left * RayDistance, Color.red);
            Debug.DrawRay(rightOrigin, Vector2.right * RayDistance, Color.red);
            var leftRaycastHit = Physics2D.RaycastAll(leftOrigin, Vector2.left, RayDistance);
            var rightRaycastHit = Physics2D.RaycastAll(rightOrigin, Vector2.right, RayDistance);

            if (leftRaycastHit.Length == 0 && rightRaycastHit.Length == 0) return;
            // 左
            foreach (var o in leftRaycastHit)
            {
                if (o.transform != null && o.transform.GetComponent<Environment.Ground>() != null)
                {
                    if (!IsGrounded()) return;
                    Rigidbody.velocity = new Vector2(Rigidbody.velocity.x, jumpPower);
                }
            }

            // 右
            foreach (var o in rightRaycastHit)
            {
                // 射线
                if (o.transform != null && o.transform.GetComponent<Environment.Ground>() != null)
                {
                    if (!IsGrounded()) return;
                    Rigidbody.velocity = new Vector2(Rigidbody.velocity.x, jumpPower);
                }
            }
        }

        protected override void Death(EDamageSource damageInfoSourceType)
        {
            // A melee kill leaves one spritePrefeb. A ranged kill leaves one per stack plus one,
            // so 3 stacks gives 4.
            base.Death(damageInfoSourceType);

            // 近战攻击造成的死亡掉落敌人实体
            if (damageInfoSourceType == EDamageSource.MeleeAttack)
            {
                // Moves the corpse from the player's melee list into its devour list so that
                // Devour can consume it. HateTarget must be set here.
                HateTarget.GetComponent<BaseUnitController>().devourTriggerEnter.Add(gameObject);
                HateTarget.GetComponent<BaseUnitController>().meleeTriggerEnter.Remove(gameObject);
                Instantiate(spritePrefeb, new Vector3(transform.position.x , transform.position.y , 0), transform.rotation);
            }

            // 远程造成的死亡掉落的层数
            if (damageInfoSourceType == EDamageSource.RangedAttack)
            {
                while (enemyCurrentStacks > 0)
                {
                    Instantiate(spritePrefeb, new Vector3(transform.position.x , transform.position.y , 0), transform.rotation);
                    enemyCurrentStacks--;
                }
                Instantiate(spritePrefeb, new Vector3(transform.position.x , transform.position.y , 0), transform.rotation);
            }

            currentState = State.Death;

            // 设置死亡计时器，计时结束后由 DeathLogic 销毁怪物
            _deathTimer = deathTime;
            // Stacks are cleared after the drops are counted. The UI is destroyed now, and the UI
            // methods' null checks then skip it.
            enemyCurrentStacks = 0;
            // 立即销毁头顶的 UI
            Destroy(stackUI.gameObject);
            Destroy(healthBarUI.gameObject);
        }

        /// <summary>
        /// Editor test: a ranged death with 10 stacks spawns 11 drops.
        /// </summary>
        [ContextMenu("TestDeath")]
        private void TestDeath()
        {
            enemyCurrentStacks = 10;
            Death(EDamageSource.RangedAttack);
        }
    }
}
