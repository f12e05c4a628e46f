/*
 * Sets its BoxCollider2D to trigger mode on Awake, and its enter handler has an empty body.
 */
using UnityEngine;

namespace CommonEntity.Volume
{
    public class LevelChangeVolume:MonoBehaviour
    {
        private BoxCollider2D _collider2D;
        private void Awake()
        {
            _collider2D = GetComponent<BoxCollider2D>();
            _collider2D.isTrigger = true;
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            
        }
    }
}
