/*
 * Calls GameManager.GameFinished when the player enters this trigger. Other colliders are ignored,
 * and each new entry calls it again.
 */
using Manager;
using Unit.Boss;
using UnityEngine;

namespace CommonEntity.Volume
{
    public class TestGameFinishVolume:MonoBehaviour
    {
        private BoxCollider2D _boxCollider2D;
        private void Awake()
        {
            _boxCollider2D = GetComponent<BoxCollider2D>();
            _boxCollider2D.isTrigger = true;
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.transform != null && other.transform.GetComponent<Unit.Player.Player>() != null)
            {
                GameManager.Instance.GameFinished();
            }
        }
    }
}
