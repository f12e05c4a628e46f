/*
 * Shows an enemy's stack count as a row of icons and keeps that row at the enemy's head. Each
 * frame, while a controller is set, it enables the first N images, where N is the enemy's current
 * stack count. It then moves this object to the head transform and turns it to match the camera's
 * orientation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Manager
{
    public class EnemyStackUIUpdater : MonoBehaviour
    {
        public Image[] stackImages;
        public Transform enemyHeadTransform;
        public Unit.BaseUnitController enemyController;

        // Update is called once per frame
        void Update()
        {
            if (enemyController != null)
            {
                UpdateStackUI();


                transform.position = enemyHeadTransform.position;
                // Looking along the camera's forward, with the camera's up, gives the icons the
                // same orientation as the camera whichever way the enemy faces.
                transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
                    Camera.main.transform.rotation * Vector3.up);
            }
        }

        void UpdateStackUI()
        {
            // The count is clamped to the number of images. With three images, 5 stacks turn all
            // three on, and -1 turns all of them off.
            int stacks = Mathf.Clamp(enemyController.enemyCurrentStacks, 0, stackImages.Length);
            for (int i = 0; i < stackImages.Length; i++)
            {
                stackImages[i].enabled = i < stacks;
            }
        }
    }
}
