/*
 * Saves game progress through GameManager with this volume's savePointNum whenever the player
 * enters it.
 */
using Manager;
using UnityEngine;

namespace CommonEntity.Volume
{
    public class SaveVolume:MonoBehaviour
    {
        private BoxCollider2D _collider2D;
        public int savePointNum;
        private void Awake()
        {
            _collider2D = GetComponent<BoxCollider2D>();
            _collider2D.isTrigger = true;
        }

        private int GetNum()
        {
            return savePointNum;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Non-player colliders are ignored, and re-entering saves again with the same number.
            if (other == null || other.transform == null || other.transform.GetComponent<Unit.Player.Player>() == null) return;
            GameManager.Instance.SaveGameInfo(GetNum());
        }
    }
}
