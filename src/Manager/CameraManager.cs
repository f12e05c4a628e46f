/*
 * Keeps the main camera parented under this object and moves it to follow the Player-tagged object
 * each frame. Start takes Camera.main and finds the player once. Update then branches: the scene
 * with build index 2 pins the camera at a fixed point. Every other scene re-adopts the camera when
 * needed, finds the player again when needed, and, unless isFixed is set, places the camera just
 * above the player. A camera z of -20 is used in both cases.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Manager
{
    public class CameraManager : MonoBehaviour
    {
        public Camera mainCamera;
        public GameObject playerGameObject;
        public Transform playerTransform;
        float _latestPositionY;
        [HideInInspector] public bool isFixed = false;
        const double Tolerance = 0.1;

        void Start()
        {
            mainCamera = Camera.main;
            if (mainCamera != null)
            {
                mainCamera.transform.SetParent(transform);
            }

            playerGameObject = GameObject.FindWithTag("Player");
        }

        void Update()
        {
            var buildIndex = SceneManager.GetActiveScene().buildIndex;
            // In this scene the camera stays at the origin at z -20, and the early return skips
            // re-parenting and player tracking.
            if (buildIndex == 2)
            {
                mainCamera.transform.position = new Vector3(0f, 0f, -20f);
                return;
            }


            // The camera is looked up and parented again whenever this object has one child or
            // none.
            if (transform.childCount <= 1)
            {
                mainCamera = Camera.main;
                if (mainCamera != null)
                {
                    mainCamera.transform.SetParent(transform);
                }
            }

            // playerTransform is only assigned further down, and only while isFixed is false, so
            // this lookup repeats on each frame until that happens.
            if (playerTransform == null)
            {
                playerGameObject = GameObject.FindWithTag("Player");
            }

            // With isFixed set, the camera stays wherever it was last placed.
            if (isFixed)
                return;

            playerTransform = playerGameObject.transform;

            // Example: a player at (3, 2) puts the camera at (3, 3, -20).
            mainCamera.transform.position = new Vector3(playerTransform.position.x,
                playerTransform.position.y + 1, -20f);
        }
    }
}
