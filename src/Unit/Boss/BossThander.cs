/*
 * Applies a boss lightning strike to a unit inside its trigger. While colliders stay in the
 * trigger, it remembers the last one carrying a BaseUnitController, and forgets it when that same
 * unit exits. HitPlayer then deals projectile damage from this transform to the remembered unit,
 * if any. DestroySelf removes the object.
 */
using UnityEngine;

namespace Unit.Boss
{
    public class BossThander : MonoBehaviour
    {
        BaseUnitController _playerController;
        public float damage;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            // Any collider with a BaseUnitController qualifies, and with several inside, whichever
            // is processed last overwrites the stored one.
            if (other.GetComponent<BaseUnitController>() != null)
            {
                _playerController = other.GetComponent<BaseUnitController>();
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            // Clears only when the stored unit leaves.
            if (other.GetComponent<BaseUnitController>() == _playerController)
                _playerController = null;
        }

        /// <summary>
        /// With no unit remembered, the strike deals nothing.
        /// </summary>
        public void HitPlayer()
        {
            if (_playerController != null)
            {
                var di = Util.DamageInfo.DamageInfoConstructor(transform, Util.EDamageSource.Projectile, damage);
                _playerController.DealDamage(di);
            }
        }

        public void DestroySelf()
        {
            Destroy(gameObject);
        }
    }
}
