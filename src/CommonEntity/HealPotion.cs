/*
 * Heals the player by healPoint each time the player enters this trigger. The potion is not
 * removed here.
 */
using Unit;
using UnityEngine;

namespace CommonEntity
{
    public class HealPotion:MonoBehaviour
    {
        private BoxCollider2D _boxCollider2D;
        public float healPoint;

        private void Awake()
        {
            _boxCollider2D = GetComponent<BoxCollider2D>();
            _boxCollider2D.isTrigger = true;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.transform == null ||
                other.transform.GetComponent<Unit.Player.Player>() == null) return;
            // The Player check and the BaseUnitController lookup are on the same object.
            other.transform.GetComponent<BaseUnitController>().DealHealing(healPoint);
        }
    }
}
