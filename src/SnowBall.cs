using HyperCasual;
using UnityEngine;

/// <summary>
/// The ball a player rolls and throws. Held, it sits on the ground just ahead of the holder's
/// anchor and grows as the holder moves; thrown, it rolls along AccelDirection, keeps growing,
/// knocks back the first other player it touches and crashes. Its collider is a trigger.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class SnowBall : MonoBehaviour
{
    [SerializeField]
    private float rollSpeed = 10f;

    /// <summary>
    /// Knockback impulse per unit of Size.
    /// </summary>
    [SerializeField]
    private float hitPower = 10f;

    private Rigidbody rigid;
    private int groundLayerMask;
    private BallHolderController holder;
    private Transform holderAnchor;
    private Vector3 lastPosition;

    public float Size { get; private set; }

    public float SizeUpRatio { get; set; }

    public Vector3 AccelDirection { get; set; }

    /// <summary>
    /// Carried (kinematic) while set; null releases the ball to roll.
    /// </summary>
    public Transform HolderAnchor
    {
        set
        {
            holderAnchor = value;
            rigid.isKinematic = value != null;
            lastPosition = transform.position;
        }
    }

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        groundLayerMask = LayerMask.GetMask("FieldCollider");
    }

    public void Init(BallHolderController holder, Transform holdAnchor, float size)
    {
        this.holder = holder;
        rigid.useGravity = false;
        Size = size;
        transform.localScale = Vector3.one * size;
        HolderAnchor = holdAnchor;
        FixedUpdate();
    }

    public void UpdateSize(float distance)
    {
        Size += distance * SizeUpRatio;
        transform.localScale = Vector3.one * Size;
    }

    void FixedUpdate()
    {
        if (holderAnchor != null)
        {
            transform.position = holderAnchor.position + (holderAnchor.forward + Vector3.up) * (Size * 0.5f);
            return;
        }
        var moved = transform.position - lastPosition;
        moved.y = 0f;
        UpdateSize(moved.magnitude);

        // Rests on the field while there is field below it; otherwise it falls.
        RaycastHit hit;
        var velocity = AccelDirection * rollSpeed;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, Size * 0.5f + 0.1f, groundLayerMask))
        {
            transform.position = new Vector3(transform.position.x, hit.point.y + Size * 0.5f, transform.position.z);
        }
        else
        {
            velocity.y = rigid.velocity.y;
        }
        rigid.velocity = velocity;
        lastPosition = transform.position;
    }

    void OnTriggerEnter(Collider other)
    {
        // Messages still reach a ball already returned to the pool in this step.
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (other.CompareTag("DeadArea"))
        {
            Remove();
            return;
        }
        // A held ball only rides along; the holder's own ball never hits it.
        if (holderAnchor != null)
        {
            return;
        }
        var player = other.GetComponent<BallHolderController>();
        if (player != null && player != holder)
        {
            player.OnHitBySnowBall(AccelDirection * (Size * hitPower), Size, holder);
            if (holder != null)
            {
                holder.HitSnowballToEnemy();
            }
            Crash();
            return;
        }
        var ball = other.GetComponent<SnowBall>();
        if (ball != null)
        {
            if (holder != null)
            {
                holder.HitSnowballToSnowball();
            }
            if (!SingletonMonoBehaviour<SettingManager>.Instance.EnableSnowballBounce)
            {
                Crash();
                return;
            }
            var away = transform.position - ball.transform.position;
            away.y = 0f;
            AccelDirection = away.normalized;
        }
    }

    public void Crash()
    {
        var effectPool = SingletonMonoBehaviour<PoolManager>.Instance.crashEffectPool;
        var effect = effectPool.Rent();
        effect.transform.position = transform.position;
        effect.Play(1f, effectPool, null);
        Remove();
    }

    private void Remove()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        // A ball lost while still held tells its holder, which makes a new one.
        if (holderAnchor != null && holder != null)
        {
            holder.OnDestroyOwnsBall(this);
        }
        SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Return(this);
    }
}
