/*
 * Moves a collectible mark toward the player. When the player touches it, it removes itself and
 * its control points and grants a stack through GameManager. On Awake it finds the player by tag
 * and places three control-point objects at random whole-number offsets in a box around itself.
 * For the first 1.5 seconds it chases a point on a Bezier curve through those points that ends at
 * the player. After that it homes straight in, with speed growing every frame.
 */
using System;
using Manager;
using UnityEngine;

namespace CommonEntity
{
    public class SpriteMark:MonoBehaviour
    {
        private Transform _player;
        [HideInInspector]
        public float curveDuration = 10f;
        private float _innerTimer;

        private float _speedNormal;
        private float _acc;


        private float _currentRadius;
        private CircleCollider2D _collider2D;
    
        [HideInInspector]
        public Transform[] controlPoints;

        private System.Random _random;
        private void Awake()
        {
            // A Player-tagged object must exist at Awake, because its transform is read on every
            // later frame.
            _player = GameObject.FindGameObjectWithTag("Player").transform;
            _acc = 1;
            _speedNormal = 5f;
            _random = new ();
            // Set to trigger.
            _collider2D = GetComponent<CircleCollider2D>();
            _collider2D.isTrigger = true;
            GenerateRandomControlPoints();
        }
    
        private void GenerateRandomControlPoints()
        {
            controlPoints = new Transform[3];
            var bounds = DefineBounds();

            for (var i = 0; i < 3; i++)
            {
                // Extents are cut to int and Next excludes its maximum. With the player 14 units
                // away, the extents are 3.5 and 4, so x offsets run -3 to 2 and y offsets -4 to 3.
                var point = bounds.center + new Vector3(_random.Next((int)-bounds.extents.x, (int)bounds.extents.x), 
                    _random.Next((int)-bounds.extents.y, (int)bounds.extents.y), 0);

                // Each point must lie at or right of the one before it. A point further left is
                // redrawn by stepping i back.
                if (i > 0 && point.x < controlPoints[i - 1].position.x)
                {
                    i--;
                    continue;
                }

                controlPoints[i] = new GameObject("ControlPoint").transform;
                controlPoints[i].position = point;
            }
        }

        private Bounds DefineBounds()
        {
            // Bounds takes a size, so the box is half the x gap to the player wide and 8 units
            // high.
            return new Bounds(transform.position ,new Vector3(Mathf.Abs(transform.position.x - _player.position.x) / 2, 8f, 0));
        }
    
        private void Update()
        {
            _innerTimer += Time.deltaTime;
            if (_innerTimer >= 1.5f)
            {
                // With _acc 1 the speed grows by its own value times deltaTime, so it rises
                // roughly exponentially from 5.
                _speedNormal +=_acc * _speedNormal * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, _player.position, _speedNormal * Time.deltaTime);
                return;
            }
      
            // With curveDuration 10, t reaches only 0.15 before the switch, so the mark follows
            // just the start of the curve.
            var t = _innerTimer / curveDuration;
        
            var point = BezierFunction(controlPoints[0].position, controlPoints[1].position, controlPoints[2].position, t);
            // MoveTowards caps each step at _speedNormal × deltaTime, so the mark trails the curve
            // point instead of jumping to it.
            transform.position = Vector3.MoveTowards(transform.position, point, _speedNormal * Time.deltaTime);
        
        }

        private Vector3 BezierFunction(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            var u = 1 - t;
            var tt = t * t;
            var uu = u * u;
            var uuu = u * u * u;
            var ttt = t * t * t;
        
            // A cubic Bezier whose endpoint is the player's live position.
            var p = uuu * p0;
            p += 3 * uu * t * p1;
            p += 3 * u * tt * p2;
            p += ttt * _player.position;
        
            return p;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other != null && other.transform != null && other.transform.GetComponent<Unit.Player.Player>() != null)
            {
                var manager = GameManager.Instance;
                // Destroy takes effect at the end of the frame, so the loop and AddPlayerStack
                // still run.
                Destroy(gameObject);
                foreach (var point in controlPoints)
                {
                    Destroy(point.gameObject);
                }
                manager.AddPlayerStack();
            }
        }
    }
}
