/*
 * Acts as a one-way platform. It marks itself as Ground and caches the player. Each frame it turns
 * solid only while the player is within 40 units in x and more than 2 units above it.
 */
using System;
using Environment;
using Unity.VisualScripting;
using UnityEngine;

namespace CommonEntity.Volume
{
    public class PlatformVolume:MonoBehaviour
    {
        private BoxCollider2D _boxCollider2D;
        private float _colliderTimer;
        private bool _holding;
        private Transform _cache;
        private void Awake()
        {
            _boxCollider2D = GetComponent<BoxCollider2D>();
            _boxCollider2D.isTrigger = true;
            transform.AddComponent<Ground>();
            _cache = GameObject.FindWithTag("Player").transform;
        }

        private void Update()
        {
            // Example: with the platform at y 0, a player at y 2.5 makes it solid, and one at y
            // 1.5 passes through.
            if (MathF.Abs(_cache.transform.position.x - transform.position.x)<40f &&
                _cache.position.y-2>transform.position.y)
            {
                _boxCollider2D.isTrigger = false;
                return;
            }

            _boxCollider2D.isTrigger = true;
        }
    }
}
