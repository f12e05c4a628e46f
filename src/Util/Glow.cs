/*
 * Blinks the glow object by flipping its active state after each 0.5 second interval.
 */
using UnityEngine;

namespace Util
{
    public class Glow : MonoBehaviour
    {
        private float _timer = 0f;
        private const float Interval = 0.5f;
        public GameObject glow;

        void Update()
        {
            if (_timer < Interval)
            {
                _timer += Time.deltaTime;
                return;
            }

            // The frame that toggles adds no elapsed time.
            _timer = 0f;
            glow.SetActive(!glow.activeSelf);
        }
    }
}
