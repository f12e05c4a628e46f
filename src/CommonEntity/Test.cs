/*
 * On Awake, shifts the object by a random offset on x and y and picks a random starting angle from
 * 0 up to 360 degrees.
 */
using System;
using UnityEngine;

namespace CommonEntity
{
    public class Test:MonoBehaviour
    {
        private Transform _player;
        private float _currentAngle;
        private float _currentVelocity;
        private Vector3 _currentBias;

        private float _acc;

        private float _angleSpeed;
        private float _angleSpeedAcc;

        private void Awake()
        {
            var random = new System.Random();
            // NextDouble lies in [0, 1), so the shift is only up and to the right, by less than
            // one unit.
            _currentBias = new Vector3((float)random.NextDouble(), (float)random.NextDouble(), 0);
            transform.position += _currentBias;
            _currentAngle = (float)(random.NextDouble()*360);
        }

        private void Update()
        {
            var selfPosition = transform.position;
            var playerPosition = _player.position;
        }
    }
}
