/*
 * Drives one snowball-carrying player on a Rigidbody. Each fixed step, called from outside through
 * _FixedUpdate, probes for ground, turns and moves toward the input direction, and grows the held
 * ball by the distance covered. Held balls are rented from the pool by a coroutine that waits for
 * a delay and for the holder to stand, and they are released when shot or crashed by a hit.
 * Falling into a DeadArea trigger either spends a life on a kinematic tween back up to the centre,
 * or marks the holder dead and credits the last player who knocked it.
 */
using HyperCasual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour
{
    [SerializeField]
    private SnowBall snowBallPrefab;

    [SerializeField]
    private GameObject snowBallHoldPos;

    [SerializeField]
    private ISnowBallInput input;

    public string PlayerName { get; set; }

    public int Rank { get; set; }

    public bool isDead { get; private set; } = false;

    public int killCount { get; private set; } = 0;

    [SerializeField]
    private float MoveSensitivity = 1f;

    [SerializeField]
    private float RotateSensitivity = 1f;

    [SerializeField]
    private float DefScale = 1f;

    [SerializeField]
    private RescueArm RescueObject;

    public int LifeCount { get; set; } = 0;

    public event Action OnDead;

    public event Action<Vector3> OnJumping;

    public event Action OnLanding;

    public event Action<int> OnKillPlayer;

    public event Action OnHitSnowballToSnowball;

    public event Action OnHitSnowballToPlayer;

    Rigidbody rigid;
    public SnowBall heldBall { get; private set; }
    /// <summary>
    /// True while the downward probe in UpdateStatus touched the field on the last step. The
    /// ball-making coroutine waits on it.
    /// </summary>
    private bool isStanding = true;
    /// <summary>
    /// Set for the length of the rescue tween so that UpdatePosition leaves the kinematic body
    /// alone.
    /// </summary>
    private bool isRescued = false;
    private int onGroundConditionLayerMask;

    /// <summary>
    /// The last holder whose big-enough snowball hit this one. It gets the kill when this holder
    /// dies with no lives left.
    /// </summary>
    public BallHolderController lastBlowPlayer { get; private set; } = null;

    /// <summary>
    /// Handle of the most recent ball-making coroutine, kept so the back state can stop it. Each
    /// MakeSnowBall call overwrites it.
    /// </summary>
    Coroutine snowballMakingReserve;

    private void Start()
    {
        rigid = GetComponent<Rigidbody>();
        onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider");

        // At each countdown start, Init resets standing, death and kill count. AddTo ties the
        // subscription to this component's lifetime.
        StateManager.CountDown.OnStart
            .Subscribe(_ => this.Init()).AddTo(this);

        // The killer's scale x grows by (victim's kill count + 1) * 0.5 over 0.3s. A victim with 2
        // kills adds 1.5. The argument is the victim's count, passed from OnTriggerEnter.
        OnKillPlayer += (enemyKillCount) => {
            ++killCount;
            ++enemyKillCount;
            transform.DOScale(transform.localScale.x + enemyKillCount * 0.5f, 0.3f)
                .SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    transform.position += new Vector3(0f, 0.01f, 0f);
                });
        };

        // On entering the back state, a held ball goes back to the pool and a pending ball-making
        // coroutine is stopped. Any exception here is swallowed.
        StateManager.Back.OnStart
            .Subscribe(_ =>
            {
                try
                {
                    if(heldBall != null && heldBall.gameObject.activeSelf)
                    {
                        SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Return(heldBall);
                        heldBall = null;
                    }

                    if (!isDead && snowballMakingReserve != null) {
                        StopCoroutine(snowballMakingReserve);
                    }
                }
                catch (Exception ) { }
            }).AddTo(this);

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DeadArea"))
        {
            // A spare life starts a rescue. After 0.3s the kinematic body tweens over 2s to x 0, z
            // 0 and height 4. Then physics and movement resume and the rescue arm leaves.
            if (LifeCount > 0)
            {
                --LifeCount;
                isRescued = true;
                rigid.isKinematic = true;
                transform
                    .DOMoveX(0, 2f)
                    .SetEase(Ease.InOutQuint)
                    .SetDelay(0.3f);
                transform
                    .DOMoveZ(0, 2f)
                    .SetEase(Ease.InOutQuint)
                    .SetDelay(0.3f);
                transform.DOMoveY(4f, 2f)
                    .SetEase(Ease.OutQuad)
                    .SetDelay(0.3f)
                    .OnComplete(()=> {
                        rigid.isKinematic = false;
                        isRescued = false;
                        RescueObject.Bye();
                    });

                RescueObject.Rescue();
            }
            else
            {
                // With no lives left, the last knocker gets the kill and receives this holder's
                // kill count as its growth input.
                if (this.lastBlowPlayer != null)
                    this.lastBlowPlayer.OnKillPlayer?.Invoke(killCount);
                isDead = true;
                OnDead?.Invoke();
            }
        }

        if (other.gameObject.CompareTag("Player"))
        {
            // The offset between the two pivots is not normalized, so the 100x impulse gets
            // stronger the farther apart the centres are at contact.
            Vector3 dir = transform.position - other.transform.position;
            this.rigid.AddForce(dir * 100f, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Status runs before movement, so this step's ground state is already known when the holder
    /// moves.
    /// </summary>
    public void _FixedUpdate()
    {
        UpdateStatus();
        UpdatePosition();
    }

    public void SetSnowBall()
    {
        // Queues a starting ball of size 0.6 after the default 0.5s delay, once the holder is
        // standing.
        MakeSnowBall(0.6f);
    }

    public void initAttitude() {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.Euler(0, 135f, 0);
        transform.localScale = Vector3.one * DefScale;
    }

    public bool CanShoot()
    {
        // A missing ball counts as size 0, so this is true with no ball or with a ball smaller
        // than 0.6.
        return (heldBall?.Size ?? 0f) < 0.6f;
    }

    public void Shoot()
    {
        // Returns when CanShoot is true. A throw therefore happens only while a ball of size 0.6
        // or more is held, and a new ball is queued after it.
        if(CanShoot())
            return;

        ShootSnowBall();
        MakeSnowBall();
    }

    private void Init()
    {
        isStanding = true;
        isDead = false;
        killCount = 0;
    }

    private void UpdateStatus()
    {
        // Casts 0.2 down from 0.1 above the pivot, so only field colliders within 0.1 below the
        // pivot count as ground.
        var collisionTop = Physics.Raycast(this.transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f, onGroundConditionLayerMask);

        // True only on the step the probe changes from false to true, that is on landing. A
        // landing with no ball queues one.
        if(isStanding ^ collisionTop && collisionTop)
        {
            this.OnLanding?.Invoke();
            if (heldBall == null)
            {
                MakeSnowBall();
            }
        }

        isStanding = collisionTop;
    }

    private void UpdatePosition()
    {
        if(this.isRescued)
            return;

        var moveSpec = 2f;
        
        if(heldBall != null)
        {
            var minimumMoveSpeed = 0.2f;
            // The speed factor is 2 with no ball and 0.2/(0.2+size)+1 with one. Size 0 gives 2,
            // size 0.8 gives 1.2, and it tends to 1 as the ball grows.
            moveSpec = minimumMoveSpeed / (minimumMoveSpeed + heldBall.Size) + 1;
        }

        Vector3 moveDir = input.Direction;
        // Squaring each component while keeping its sign softens small inputs, so 0.5 becomes
        // 0.25. Only x and y are shaped; z passes through unchanged.
        moveDir.x = Mathf.Abs(moveDir.x) * moveDir.x;
        moveDir.y = Mathf.Abs(moveDir.y) * moveDir.y;

        if(moveDir.magnitude > 0)
        {
            // With RotateSensitivity 1, Slerp returns moveDir itself. Lower values turn only
            // partway from the current facing.
            var dir = Vector3.Slerp(transform.forward, moveDir, RotateSensitivity);
            var rot = Quaternion.LookRotation(dir, Vector3.up);
            this.rigid.MoveRotation(rot);

            var prev = this.transform.position;
            // The step also scales with body size: scale x 1 gives a factor of 1, and scale 3
            // gives 1.4.
            this.rigid.MovePosition(
                this.rigid.position +
                moveSpec * MoveSensitivity * dir * (((this.transform.localScale.x - 1f) * 0.2f) + 1f));

            if(heldBall != null)
            {
                prev = this.rigid.position -  prev;
                // Growth is the distance between the transform before the move and the rigidbody
                // position after it, times (scale x - 1) * 0.5 + 1, which is 2 at scale 3.
                heldBall.UpdateSize(prev.magnitude * (((this.transform.localScale.x - 1f) * 0.5f) + 1f));
            }
        }
    }

    private void MakeSnowBall(float size = 0, float delayTime = 0.5f)
    {
        // Every call starts another coroutine. The defaults are size 0 after 0.5s.
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
    }

    private IEnumerator _MakeSnowBall(float size, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        yield return new WaitUntil(() => isStanding);

        // Checked after the waits, so a ball gained in the meantime or a title, skin or setting
        // state cancels this one.
        if (heldBall == null && !SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.Title)
            && !SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SkinUI)
            && !SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SettingUI))
        {
            heldBall = SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Rent();
            heldBall.Init(this, snowBallHoldPos.transform, size);
            heldBall.SizeUpRatio = 0.2f;
        }
    }

    private void ShootSnowBall()
    {
        // Ignored during countdown. The release gives the ball the facing direction, turns on its
        // gravity, sets a 0.3 growth ratio and detaches it from the hold anchor.
        if (SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.CountDown)) return;

        if(heldBall == null)
            return;

        heldBall.AccelDirection = transform.forward.normalized;
        heldBall.GetComponent<Rigidbody>().useGravity = true;
        heldBall.SizeUpRatio = 0.3f;
        heldBall.HolderAnchor = null;
        heldBall = null;
    }

    public void OnDestroyOwnsBall(SnowBall destroiedBall)
    {
        if(heldBall == null)
            return;

        // Only the ball this holder still carries triggers a replacement.
        if(heldBall != destroiedBall)
            return;

        heldBall = null;
        MakeSnowBall();
    }

    public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer)
    {
        // Balls smaller than 0.4 times this holder's scale x are ignored, including for kill
        // credit. At scale 2 a ball needs size 0.8.
        if (snowballSize < this.transform.localScale.x * 0.4f)
            return;

        this.rigid.AddForce(
            shotDir,
            ForceMode.Impulse
        );

        // Listeners receive the full impulse. Its magnitude is read as the hit strength.
        this.OnJumping?.Invoke(shotDir);

        var effect = SingletonMonoBehaviour<PoolManager>.Instance.blowEffectPool.Rent();
        effect.Play(1.6f, SingletonMonoBehaviour<PoolManager>.Instance.blowEffectPool, this.transform);

        if(heldBall != null)
        {
            // The reference is cleared before Crash, so the holder no longer points at the
            // crashing ball. The replacement gets a longer 1.5s delay.
            var ball = heldBall;

            heldBall = null;
            
            ball.Crash();

            MakeSnowBall(0.0f, 1.5f);
        }

        this.lastBlowPlayer = blowPlayer;
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    public void HitSnowballToSnowball()
    {
        OnHitSnowballToSnowball?.Invoke();
    }

    public void HitSnowballToEnemy()
    {
        this.OnHitSnowballToPlayer?.Invoke();
    }
}
