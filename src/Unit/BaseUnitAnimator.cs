using UnityEngine;

namespace Unit
{
    /// <summary>
    /// Plays a unit's clips by name on its Animator.
    /// </summary>
    public class BaseUnitAnimator : MonoBehaviour
    {
        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Plays the clip from its start, even when it is already playing.
        /// </summary>
        public void ForcePlayAnimation(string animationName)
        {
            _animator.Play(animationName, 0, 0f);
        }

        /// <summary>
        /// Stops what plays and returns the animator to its first clip.
        /// </summary>
        public void ForceStopAnything()
        {
            _animator.Rebind();
        }
    }
}
