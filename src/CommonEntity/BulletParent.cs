using System;
using Unit;
using UnityEngine;

namespace CommonEntity
{
    /// <summary>
    /// Base projectile: it waits for waitingTime, then flies horizontally in the facing direction,
    /// accelerating up to maxSpeed, and is destroyed once it has covered maxRange. Subclasses
    /// decide what a hit does.
    /// </summary>
    public class BulletParent:MonoBehaviour
    {
        [Header("Exposed infos(DONNOT CHANGE ANYTHING IN THIS GROUP)")] 
        public bool isAutoSnip = false;
        public float rotateSpeed;
        public float damage;
        
        public float originSpeed;
        public float maxSpeed;
        public float waitingTime;
        public float currentWaitingTime;
        public float currentRange;//当前子弹飞行的距离
        public float maxRange;//子弹的最大飞行路程
        public float accelerate;
        
        public float currentSpeed;
        public bool direction; // true= right
        public float troughTime;

        public BoxCollider2D collider2d;
        
        public Util.DamageInfo DamageInfo;
        private SpriteRenderer _spriteRenderer;
        public Transform source;
        public Transform target;
        public float currentRotate;
        private bool _isTargetNull;
        public float angle = 0f;

        private void Start()
        {

            // Cached once, so a target assigned after Start is never looked at by AutoSnipLogic.
            _isTargetNull = target == null;
            currentSpeed = originSpeed;
            // Set To Trigger
            collider2d = GetComponent<BoxCollider2D>();
            // Hits are detected through OnTriggerEnter2D, so the collider has to be a trigger.
            collider2d.isTrigger = true;
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
        
        public void SetIsAutoSnip(bool isAutomaticSniping)
        {
            this.isAutoSnip = isAutomaticSniping;
        }
        
        private void Update()
        {
            if (isAutoSnip)
            {
                AutoSnipLogic();
            }
            else
            {
                NormalLogic();
            }
        }
        private void AutoSnipLogic()
        {
            // Auto-snipe mode shares this timer with the normal wait, so the bullet moves only
            // after waitingTime has passed in total.
            currentWaitingTime+=Time.deltaTime;
            if (currentWaitingTime>=waitingTime)
            {
                isAutoSnip = false;
            }

            if (_isTargetNull)
            {
                return;
            }
            transform.LookAt(target);
        }
        
        private void NormalLogic()
        {
            if (currentWaitingTime>=waitingTime)
            {
                var flipX = direction ? +1 : -1;

                _spriteRenderer.flipX = !direction;
                
                // While below maxSpeed the step is v·dt + ½·a·dt². At v=10, a=20 and dt=0.02 that
                // gives 0.2 + 0.004 = 0.204.
                var distance =  currentSpeed <= maxSpeed ? currentSpeed * Time.deltaTime +0.5f * accelerate * Time.deltaTime * Time.deltaTime : currentSpeed * Time.deltaTime;
                // flipX mirrors the step for a bullet facing left. The bullet flies at its turn
                // about z; at zero rotation it moves along x only.
                var turn = transform.eulerAngles.z * Mathf.Deg2Rad;
                transform.position += new Vector3(flipX * distance * Mathf.Cos(turn), flipX * distance * Mathf.Sin(turn), 0);

                // A negative accelerate is never applied to the speed, but it still shortens the
                // step above.
                if (currentSpeed <= maxSpeed && accelerate>=0)
                {
                    currentSpeed += accelerate * Time.deltaTime;
                }
                // Range adds up the distance travelled, not elapsed time, so a faster bullet
                // expires sooner.
                currentRange += distance;
                if (currentRange>=maxRange)
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                currentWaitingTime+=Time.deltaTime;
            }
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other == null) return;
            // Boss hits run before the target filter below, so any bullet damages any boss it
            // touches.
            if (other.GetComponent<Unit.Boss.Boss>()!=null)
            {
                DealDamage(other.transform);
            }
            
            // Ground stops the bullet, but the checks below still run in this same call.
            if (other.GetComponentInChildren<Environment.Ground>() != null)
            {
                Destroy(gameObject);
            }

            // With a target set (an enemy's shot), only that transform is hit. With no target (the
            // player's shot), any unit but a Player is hit.
            if (!other.transform.Equals(target) && !(target == null && other.GetComponent<Unit.Player.Player>() == null)) return;
            
            if (other.GetComponent<BaseUnitController>() == null) return;

            if (!other.GetComponent<BaseUnitController>().isAlive) return;

            DealDamage(other.transform);
        }
        /// <summary>
        /// This method will determine the damage policy of bullet
        /// </summary>
        protected virtual void DealDamage(Transform otherTransform)
        {
            
        }
    }
}
