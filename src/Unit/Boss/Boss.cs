/*
 * Runs a boss fight. The boss stays dormant until the player's x is within 18 of its own, then
 * shows its health and mark bars. Each chunk of damage above summonHealth spawns three minions,
 * and the boss makes itself invincible until no Enemy-tagged objects remain. Between attacks it
 * idles for a span derived from its Idle clip. It then steps cyclically through attackSequencer to
 * pick one of three attacks, and stays locked until the animator is back in Idle. Ranged hits
 * build marks that raise later damage. UpdateHUD handles death by disabling the component.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Unit.Boss
{
    public class Boss : MonoBehaviour
    {
        Unit.Player.PlayerController _playerController;
        public bool _isAwake = false;
        const float Tolerant = 18f;
        public float _idleTimer;
        public float _idleTime;
        public int idleCount;
        bool _canAttack = false;
        public GameObject bulletPrefab;
        public Transform shootPoint;
        public int[] attackSequencer;
        int _pointer;
        public float followSpeed;
        public float shotGunSpeed;
        public GameObject lightningPillarPrefab;
        Animator _animator;
        bool _attackLock;
        public bool invincible;
        public Slider bossHealthBar;
        public GameObject bossMarkBar;
        public Toggle[] bossMarks;
        float _currentHealth;
        public int _marks;
        public float maxHealth;
        public float summonHealth;
        public GameObject minion;
        public float _bloodedAmount;
        public GameObject bossHUD;

        void Start()
        {
            _currentHealth = maxHealth;
            _playerController = GameObject.FindWithTag("Player").GetComponent<Unit.Player.PlayerController>();
            _animator = GetComponent<Animator>();
            // The animator's controller must contain a clip named Idle. Example: a 0.5-second clip
            // with idleCount 4 gives a 2-second idle.
            _idleTime = _animator.runtimeAnimatorController.animationClips
                .Where(c => c.name.Equals("Idle")).FirstOrDefault().length * idleCount;
        }

        void Update()
        {
            UpdateHUD();
            // Death, in UpdateHUD, turns the boss off: a dead boss attacks no more.
            if (!enabled)
                return;


            // This releases the attack lock once the base layer has returned to the Idle state.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                _attackLock = false;
            if (_playerController == null)
            {
                _playerController = GameObject.FindWithTag("Player").GetComponent<Unit.Player.PlayerController>();
            }
            if (!_isAwake)
            {
                // The test uses the signed difference, so a player anywhere to the left also wakes
                // the boss. Example: player x 10, boss x 25 gives -15. Once awake, the boss never
                // goes back to sleep.
                if (_playerController.transform.position.x - transform.position.x < Tolerant)
                {
                    _isAwake = true;
                }
                else return;
                bossHealthBar.gameObject.SetActive(true);
                bossMarkBar.gameObject.SetActive(true);
            }

            #region Summon

            // _bloodedAmount counts damage taken since the last summon. Minions appear at x - 4.5,
            // x and x + 4.5.
            if (summonHealth < _bloodedAmount)
            {
                _bloodedAmount = 0;
                invincible = true;
                for (var i = 0; i < 3; ++i)
                {
                    Instantiate(minion, new Vector3(transform.position.x - 4.5f + 4.5f * i, transform.position.y, 0f),
                        transform.rotation);
                }
            }

            // While any Enemy-tagged object exists, the boss stays invincible and its idle timer
            // does not advance.
            if (GameObject.FindGameObjectsWithTag("Enemy").Length != 0)
                return;
            invincible = false;
            #endregion
            if (_attackLock)
                return;
            // The idle timer must run past _idleTime before _canAttack is set. It is then reset
            // for the next cycle.
            if (_idleTimer < _idleTime && !_canAttack)
            {
                _idleTimer += Time.deltaTime;
                return;
            }
            else
                _canAttack = true;

            _idleTimer = 0;
            if (_canAttack)
            {
                // The pointer advances before it is used, so with [1, 2, 3] the order is 2, 3, 1,
                // 2 and so on. A single-entry sequence always uses index 0.
                if (_pointer < attackSequencer.Length - 1)
                {
                    ++_pointer;
                }
                else
                {
                    _pointer = 0;
                }

                // Codes are 1 for a three-bullet spread, 2 for a homing bullet and 3 for a
                // lightning pillar. An unknown code only logs an error, but the Attack animation
                // and the lock still apply.
                switch (attackSequencer[_pointer])
                {
                    case 1:
                        SpawnBarrageBullets();
                        break;

                    case 2:
                        SpawnStraightBullet();
                        break;

                    case 3:
                        ShootLightningPillar();
                        break;

                    default:
                        Debug.LogError("Case cannot find");
                        break;
                }
                _animator.Play("Attack");

                _canAttack = false;
                _attackLock = true;
            }
        }

        /// <summary>
        /// Also checks for death; Death turns the boss's updates off, so it runs once.
        /// </summary>
        void UpdateHUD()
        {
            // Example: 250 health out of 1000 sets the bar to 0.25.
            var healthRatio = _currentHealth / maxHealth;
            if (healthRatio <= 0)
            {
                Death();
            }
            if (_playerController.isAlive == false)
            {
                Destroy(bossHUD);
            }
            bossHealthBar.value = healthRatio;
            var marksRemain = _marks;
            // The first _marks toggles are turned on and the rest off. Example: 2 marks across 5
            // toggles gives on, on, off, off, off.
            for (int i = 0; i < bossMarks.Length; i++)
            {
                if (marksRemain > 0)
                {
                    bossMarks[i].isOn = true;
                    --marksRemain;
                }
                else
                {
                    bossMarks[i].isOn = false;
                }
            }
        }

        /// <summary>
        /// A melee hit spends all marks for a flat 50 each. Example: 20 damage with 3 marks deals
        /// 170 and leaves 0 marks.
        /// </summary>
        public void TakeDamageMelee(float damage)
        {
            AudioManager.instance.PlayBossHitSound();
            if (_marks > 0)
            {
                damage += _marks * 50;
                _marks = 0;
            }
            _currentHealth -= damage;
            _bloodedAmount += damage;
        }

        /// <summary>
        /// The multiplier uses the marks held before this hit, and then one mark is added. Example:
        /// 10 damage with 2 marks deals 14 and leaves 3 marks.
        /// </summary>
        public void TakeDamageRanged(float damage)
        {
            AudioManager.instance.PlayBossHitSound();
            if (_marks > 0)
            {
                damage *= 1 + _marks * 0.2f;
            }
            ++_marks;
            _currentHealth -= damage;
            _bloodedAmount += damage;
        }

        /// <summary>
        /// This applies the same mark multiplier as a ranged hit, but leaves marks unchanged and
        /// plays no sound.
        /// </summary>
        public void TakeDamage(float damage)
        {
            if (_marks > 0)
            {
                damage *= 1 + _marks * 0.2f;
            }
            _currentHealth -= damage;
            _bloodedAmount += damage;
        }

        void Death()
        {
            AudioManager.instance.PlayBossDeathSound();
            _animator.Play("Die");
            Destroy(bossHUD);
            enabled = false;
        }

        /// <summary>
        /// Ends the game through GameManager.Cong, which sets isFinished and shows the second
        /// creator panel.
        /// </summary>
        public void DieFuc()
        {
            Manager.GameManager.Instance.Cong();
        }

        void ShootLightningPillar()
        {
            AudioManager.instance.PlayLightingSound();
            // The pillar spawns at the player's x, 0.8 below the shoot point.
            var target = new Vector3(_playerController.transform.position.x, shootPoint.position.y - 0.8f, 0f);
            Instantiate(lightningPillarPrefab, target, Quaternion.identity);
        }

        void SpawnStraightBullet()
        {
            AudioManager.instance.PlayLightingBallSound();

            // LookRotation with Vector3.forward turns the bullet's local up toward the player. The
            // bullet is set to follow at followSpeed.
            var target = (_playerController.transform.position - shootPoint.position).normalized;
            var bullet = Instantiate(bulletPrefab, shootPoint.position, Quaternion.LookRotation(Vector3.forward, target));
            bullet.GetComponent<BossBullet>().follow = true;
            bullet.GetComponent<BossBullet>()._speed = followSpeed;
        }

        void SpawnBarrageBullets()
        {
            AudioManager.instance.PlayLightingBallSound();

            // Euler z angles rotate Vector3.up counterclockwise. With the player on the left, 90,
            // 130 and 170 degrees give left, down-left and nearly straight down. On the right, the
            // negated angles mirror this.
            var hasLeftSide = _playerController.transform.position.x < transform.position.x;
            float angle = hasLeftSide ? 90 : -90;
            float rotation = hasLeftSide ? 40 : -40;
            for (int i = 0; i < 3; i++)
            {
                var target = Quaternion.Euler(0, 0f, angle + i * rotation) * Vector3.up;
                var bullet = Instantiate(bulletPrefab, shootPoint.position, Quaternion.LookRotation(Vector3.forward, target));
                bullet.GetComponent<BossBullet>()._speed = shotGunSpeed;
                bullet.GetComponent<BossBullet>().follow = false;
            }
        }

        /// <summary>
        /// A context-menu helper that removes 1000 health, letting the next UpdateHUD trigger death
        /// if that empties it.
        /// </summary>
        [ContextMenu("TestDeath")]
        void TestDeath()
        {
            _currentHealth -= 1000;
        }
    }
}
