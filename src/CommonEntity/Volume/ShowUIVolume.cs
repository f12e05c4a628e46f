/*
 * Shows the hint object while the player is inside this trigger and hides it again on exit.
 */
using Unit.Player;
using UnityEngine;

namespace CommonEntity.Volume
{
    public class ShowUIVolume:MonoBehaviour
    {
        public GameObject hint;
        private BoxCollider2D _boxCollider2D;

        private void Awake()
        {
            _boxCollider2D = GetComponent<BoxCollider2D>();
            _boxCollider2D.isTrigger = true;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // The Player component is tested through Unity's Object-to-bool conversion, which is
            // false when the component is missing.
            if (other.transform != null && other.transform.GetComponent<Player>())
            {
                hint.SetActive(true);
            }
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            
            // Only a Player leaving hides the hint.
            if (other.transform != null && other.transform.GetComponent<Player>())
            {
                hint.SetActive(false);
            }
        }
    }
}
