/*
 * Tracks living Player-tagged units inside the enemy's melee trigger in the parent controller's
 * meleeTriggerEnter list. It adds them on enter and removes them on exit.
 */
using Unit;
using UnityEngine;

namespace CommonEntity
{
    public class EnemyMeleeTrigger:MonoBehaviour
    {
        private BaseUnitController _baseUnitController;
        private void Start()
        {
            _baseUnitController = GetComponentInParent<BaseUnitController>();
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other == null || other.GetComponent<BaseUnitController>() == null) return;
            // Life is checked only on entry, so a player who dies inside stays listed until it
            // leaves.
            if (other.GetComponent<BaseUnitController>().isAlive && other.CompareTag("Player"))
            {
                _baseUnitController.meleeTriggerEnter.Add(other.gameObject);
            }
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            _baseUnitController.meleeTriggerEnter.Remove(other.gameObject);
        }
    }
}
