/*
 * Collects what the attacker's melee can reach into the parent controller's meleeTriggerEnter
 * list. That means any Boss, plus living Enemy-tagged units. Exits remove the object.
 */
using Unit;
using UnityEngine;

namespace CommonEntity
{
    public class MeleeTrigger:MonoBehaviour
    {
        private BaseUnitController _baseUnitController;
        private void Start()
        {
            _baseUnitController = GetComponentInParent<BaseUnitController>();
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other == null) return;

            // A Boss is added without the alive and tag checks that other units must pass below.
            if (other.GetComponent<Unit.Boss.Boss>())
            {
                _baseUnitController.meleeTriggerEnter.Add(other.gameObject);
            }
            
            if (other == null || other.GetComponent<BaseUnitController>() == null) return;
            
            if (other.GetComponent<BaseUnitController>().isAlive && other.CompareTag("Enemy"))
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
