using CommonEntity;
using UnityEngine;

namespace Unit
{
    /// <summary>
    /// The parts of a unit that its controller drives: body, collider, animator and sprite, and the
    /// bullet prefab with the BulletParent on it, fired from shootWindow into projectileCollection.
    /// </summary>
    public class BaseUnit : MonoBehaviour
    {
        public Rigidbody2D rigidBody;
        public BoxCollider2D collider2d;
        public Animator animator;
        public SpriteRenderer spriteRenderer;
        public GameObject bullet;
        // The prefab's own BulletParent: what the controller sets on it, every bullet fired takes.
        public BulletParent bulletGenerator;
        public Transform shootWindow;
        public Transform projectileCollection;

        private void Awake()
        {
            rigidBody = GetComponent<Rigidbody2D>();
            collider2d = GetComponent<BoxCollider2D>();
            animator = GetComponent<Animator>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (bullet != null)
                bulletGenerator = bullet.GetComponent<BulletParent>();
        }
    }
}
