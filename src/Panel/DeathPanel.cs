/*
 * Fades in the death screen over three seconds and then reveals its buttons. Awake shows the panel
 * image and hides both buttons. Each frame the timer grows toward 3 and is capped there. The ratio
 * of timer to 3 sets both the black overlay's alpha and the panel's scale. Example: after about
 * 1.5 seconds, both sit near 0.5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Panel
{
    public class DeathPanel: MonoBehaviour
    {
        public GameObject panelImage;
        public Image deathImage;
        /// <summary>
        /// The timer starts at 0.01, so the first frame shows a progress of about 0.003 rather than
        /// 0.
        /// </summary>
        float _fadeTimer = 0.01f;
        readonly float _fadeTime = 3;
        const float Tolerance = 0.1f;
        public GameObject retryBtn;
        public GameObject mainMenuBtn;
        private void Awake()
        {
            panelImage.SetActive(true);
            retryBtn.SetActive(false);
            mainMenuBtn.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            if (_fadeTimer < _fadeTime)
            {
                _fadeTimer += Time.deltaTime;
                if (_fadeTimer >= _fadeTime)
                {
                    // Capping the timer at 3 keeps progress at exactly 1 once the fade is done.
                    _fadeTimer = _fadeTime;
                }
            }

            var progress = _fadeTimer / _fadeTime; //overflow安全气囊
            deathImage.color = new Color(0f, 0f, 0f, 1f * progress);
            panelImage.transform.localScale = new Vector3(1f * progress, 1f * progress, 1f * progress);

            // The buttons appear once the timer passes 2.7. At exactly 2.7, progress is 0.9 and
            // the difference of 0.1 is not below Tolerance.
            if (Math.Abs(progress - 1f) < Tolerance)
            {
                retryBtn.SetActive(true);
                mainMenuBtn.SetActive(true);
            }
        }
    }
}
