using UnityEngine;
using Unit.Player;
using Util;

/*
  * 보스 몬스터의 투사체에 대한 스크립트
  * - 간단한 코드이기 때문에 하나의 오브젝트에 넣으려 했으나
  * 많이 지저분해지기 때문에, 스크립트를 나누게 됨
  */
public class BossBullet : MonoBehaviour
{
    public bool follow;
    Transform _player;
    public float _speed;
    public float damage = 10f;
    Rigidbody2D _rb;
    Transform _tf;
    public float lifeTime;
    private float _lifeTimer;

    private readonly float _waitTime = 1.5f;
    private float _waitTimer;
    private Vector3 _origin;
    private void Awake() {
        // An object tagged "Player" must exist when the bullet spawns, or this line throws.
        _player = GameObject.FindWithTag("Player").transform;
        _rb = GetComponent<Rigidbody2D>();
        _tf = transform;

        _origin = transform.position;
    }
    // Update is called once per frame
    private void Update() {
        // 초기에 대기하는 시간
        // _waitTimer: 대기 시간 타이머
        // _waitTime: 대기 시간
        if (_waitTimer < _waitTime) {
            _waitTimer += Time.deltaTime;
            _rb.velocity = Vector2.zero;
            return;
        }

        // 투사체의 생존 시간에 대한 코드
        // lifeTime: 생존 시간
        // _lifeTimer: 생존 시간 타이머
        if (_lifeTimer < lifeTime) {
            _lifeTimer += Time.deltaTime;
        }
        else {
            Destroy(gameObject);
        }


        if (follow) {
            // Homing moves the transform directly at _speed units per second.
            transform.position = Vector3.MoveTowards(transform.position, _player.position, _speed * Time.deltaTime);
        }
        else {
            // The direction is recomputed every frame, so the bullet still steers at _speed.
            _rb.velocity = (_player.transform.position - _tf.position).normalized * _speed;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            PlayerController playerController = collision.GetComponent<PlayerController>();

            // 플레이어가 겹쳤다면, 데미지를 적용시키고
            // 곧바로 오브젝트를 파괴한다.
            if (playerController != null) {
                DamageInfo info = DamageInfo.DamageInfoConstructor(transform, EDamageSource.Projectile, damage);
                playerController.DealDamage(info);
            }

            // Any collider tagged "Player" destroys the bullet, even one with no PlayerController.
            Destroy(gameObject);
        }
    }
}
