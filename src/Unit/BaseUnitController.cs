using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Unit
{
    /// <summary>
    /// Shared state and rules of the player and the enemies: health, marks, movement, facing, the
    /// ground check, and the damage steps (DealDamage, then BeHit, then Death or PostBeHit) that
    /// subclasses hook into.
    /// </summary>
    public class BaseUnitController : MonoBehaviour
    {
        #region Property

        protected const string NeedBuffer = "NeedBuffer";

        // Length of the rays that look for ground beside a unit
        protected const float RayDistance = 0.5f;

        [Header("Unit Property")]
        public BaseUnit BaseUnit;
        public BaseUnitAnimator BaseUnitAnimator;
        protected Rigidbody2D Rigidbody;

        public float maxHealthPoint;
        public float currentHealthPoint;
        public bool isAlive;
        public bool invincible;
        public bool superArmor;

        public float maxSpeed;
        // Speed factor while an Attack clip plays
        public float attackingSlowCoefficient;
        public float jumpPower;
        public float dashPower;
        public float[] meleeAttackDamage;
        public bool isMelee = true;
        public int currentAttackTime;
        public float switchTime;

        // What an enemy chases; an enemy killed in melee drops spritePrefeb
        public Transform HateTarget;
        public GameObject spritePrefeb;

        [Header("Marks")]
        public int maxMarkStacks;
        public int PlayerRemainStacks;
        // Marks carried by this unit as a target
        public int enemyCurrentStacks;
        public float markDamageCoefficient;

        [Header("State")]
        public float xInput;
        public bool nowFacingRight = true;
        public bool isGrounded;
        public bool nowJumping;
        public int currentJumpTime;
        public bool canSpell = true;
        public bool nowDevourCooldown;
        public float devourTimer;

        // Units inside the melee zone and corpses inside the devour zone
        public List<GameObject> meleeTriggerEnter = new List<GameObject>();
        public List<GameObject> devourTriggerEnter = new List<GameObject>();

        #endregion

        public int CurrentStacksMask
        {
            get => enemyCurrentStacks;
            set => enemyCurrentStacks = value;
        }

        public virtual void Start()
        {
            BaseUnit = GetComponent<BaseUnit>();
            BaseUnitAnimator = GetComponent<BaseUnitAnimator>();
            Rigidbody = GetComponent<Rigidbody2D>();
            currentHealthPoint = maxHealthPoint;
            isAlive = true;
        }

        protected virtual void Update()
        {
            if (!nowDevourCooldown)
                return;
            devourTimer -= Time.deltaTime;
            if (devourTimer <= 0)
                nowDevourCooldown = false;
        }

        /// <summary>
        /// Horizontal speed from xInput, slowed while an Attack clip plays; the vertical speed is kept.
        /// </summary>
        protected virtual void Movement()
        {
            var clips = BaseUnit.animator.GetCurrentAnimatorClipInfo(0);
            var slow = clips.Length != 0 && clips[0].clip.name.Contains("Attack") ? attackingSlowCoefficient : 1f;
            Rigidbody.velocity = new Vector2(maxSpeed * slow * xInput, Rigidbody.velocity.y);
        }

        /// <summary>
        /// Mirrors the unit, and with it children such as the melee zone and the shoot point, and
        /// points the bullets it fires the same way.
        /// </summary>
        protected void ChangeNowFacingRight(bool facingRight)
        {
            if (nowFacingRight != facingRight)
            {
                var scale = transform.localScale;
                transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
                nowFacingRight = facingRight;
            }

            BaseUnit.bulletGenerator.direction = facingRight;
        }

        protected bool IsGrounded()
        {
            var distance = BaseUnit.spriteRenderer.size.y / 2 + 0.1f;
            foreach (var hit in Physics2D.RaycastAll(transform.position, Vector2.down, distance))
            {
                if (hit.transform.GetComponent<Environment.Ground>() != null)
                    return true;
            }

            return false;
        }

        #region Damage

        /// <summary>
        /// A dead or invincible unit takes nothing; otherwise BeHit, then Death at zero health with
        /// the hit's source, or PostBeHit.
        /// </summary>
        public void DealDamage(DamageInfo damageInfo)
        {
            if (!isAlive || invincible)
                return;
            currentHealthPoint -= damageInfo.DamageValue;
            BeHit(damageInfo);
            if (currentHealthPoint <= 0)
                Death(damageInfo.SourceType);
            else
                PostBeHit(damageInfo);
        }

        public void DealHealing(float healPoint)
        {
            currentHealthPoint = Mathf.Min(currentHealthPoint + healPoint, maxHealthPoint);
        }

        protected virtual void BeHit(DamageInfo damageInfo)
        {
            AudioManager.instance.PlayBeHitSound();
        }

        protected virtual void PostBeHit(DamageInfo damageInfo)
        {
        }

        /// <summary>
        /// The body stays as a corpse: kinematic, with a trigger collider, until
        /// GameManager.RevivePlayer undoes it.
        /// </summary>
        protected virtual void Death(EDamageSource damageInfoSourceType)
        {
            isAlive = false;
            BaseUnitAnimator.ForcePlayAnimation("Die");
            BaseUnit.rigidBody.bodyType = RigidbodyType2D.Kinematic;
            BaseUnit.collider2d.isTrigger = true;
        }

        #endregion

        #region Stacks

        /// <summary>
        /// Spends one remaining stack; false when there is none.
        /// </summary>
        public bool MinusStacks()
        {
            if (PlayerRemainStacks <= 0)
                return false;
            PlayerRemainStacks--;
            return true;
        }

        public void AddStacks(int count)
        {
            PlayerRemainStacks = Mathf.Min(PlayerRemainStacks + count, maxMarkStacks);
        }

        #endregion

        protected virtual void MeleeAttack()
        {
        }

        protected virtual void RangedAttack()
        {
        }

        /// <summary>
        /// Called by the attack clips' animation events.
        /// </summary>
        protected virtual void AttackAnimEvent(int mask)
        {
        }

        protected virtual void ChangeCooldown(float percent)
        {
        }
    }
}
