using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CommonEntity
{
    public class CommonDestroy:MonoBehaviour
    {
        private void Start()
        {
            // Random.Range with int arguments excludes the upper bound, so this gives 0 to 89.
            float randRotate = Random.Range(0, 90);
            float randTransX = Random.Range(-0.5f, 0.5f);
            float randTransY = Random.Range(-0.8f, 0f);
            transform.position = new Vector3(transform.position.x + randTransX, transform.position.y + randTransY, 0);
            // The random value is written straight into the quaternion z component, so the
            // resulting rotation is not randRotate degrees.
            transform.rotation = new Quaternion(transform.rotation.x, transform.rotation.y, randRotate, transform.rotation.w);
        }

        /// <summary>
        /// No caller appears here; it is presumably meant for an animation event.
        /// </summary>
        private void CommonDestroyFuc()
        {
            Destroy(gameObject);
        }
    }
}
