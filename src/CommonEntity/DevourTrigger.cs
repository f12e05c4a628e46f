/*
 * Keeps the parent unit's devourTriggerEnter list in step with dead Enemy-tagged units inside this
 * trigger. Entries are added on enter and removed on exit.
 */
using Unit;
using UnityEngine;

namespace CommonEntity
{
    public class DevourTrigger:MonoBehaviour
    {
        private BaseUnitController _baseUnitController;
        private void Start()
        {
            _baseUnitController = GetComponentInParent<BaseUnitController>();
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other == null || other.GetComponent<BaseUnitController>() == null) return;
            // Only entry is checked, so a unit that dies while already inside is never added.
            if (!other.GetComponent<BaseUnitController>().isAlive && other.CompareTag("Enemy"))
            {
                _baseUnitController.devourTriggerEnter.Add(other.gameObject);
            }
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            // Remove runs for every leaving object, added or not.
            _baseUnitController.devourTriggerEnter.Remove(other.gameObject);
        }
    }
}
