/*
 * Drives an AI character by writing a heading into its AIInputWrapper, so Init must run first to
 * supply the input, the character and the ground layer mask. Each Update adds the frame time to a
 * timer. Whenever the timer passes UpdateIntervalTime it picks a new heading and considers
 * shooting. Every frame it then probes the ground and turns the heading away from edges.
 * Subclasses override UpdateAiStatus and ThoughtShooting, and each can reset UpdateIntervalTime to
 * set the next delay.
 */
using UnityEngine;

public class AIControllerRandomWalk
{
    protected AIInputWrapper input;
    protected float timer;
    protected BallHolderController character;
    readonly Quaternion leftTurn = Quaternion.Euler(0f, -5f, 0f);
    Quaternion rightTurn = Quaternion.Euler(0f, 5f, 0f);

    int layerMask;

    public float UpdateIntervalTime { get; set; } = 2f;

    public virtual void Init(AIInputWrapper input, BallHolderController character, int layerMask)
    {
        this.input = input;
        this.character = character;
        this.layerMask = layerMask;

        UpdateIntervalTime = Random.Range(1f, 2.5f);
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;
        if (timer >= UpdateIntervalTime)
        {
            // Subtracting rather than zeroing keeps the overshoot, so the ticks stay close to the
            // interval on average.
            timer -= UpdateIntervalTime;
            UpdateAiStatus();
            ThoughtShooting();
        }
        AvoidFalling();
    }

    protected virtual void UpdateAiStatus()
    {
        UpdateIntervalTime = Random.Range(0.7f, 2.5f);
        // A random flat unit vector scaled by 0.2 to 1 gives a random heading at partial speed.
        this.input.Direction = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized * Random.Range(0.2f, 1f);
    }

    protected void AvoidFalling()
    {
        var direction = this.input.Direction;
        // With no movement there is no heading to probe along.
        if (direction.magnitude <= 0)
        {
            return;
        }
        RaycastHit hit;
        var normalized = this.input.Direction.normalized;
        // Probes start half a unit up and 2 units ahead. The near set then casts 1 unit down from
        // 3 units further ahead, and from 3 units to the character's left and to its right.
        var pos = this.input.transform.position + Vector3.up * 0.5f + normalized * 2f;

        bool isGroundAhead = Physics.Raycast(pos + normalized * 3, Vector3.down, out hit, 1f, layerMask);
        bool isGroundLeft = Physics.Raycast(pos - this.input.transform.right * 3, Vector3.down, out hit, 1f, layerMask);
        bool isGroundRight = Physics.Raycast(pos + this.input.transform.right * 3, Vector3.down, out hit, 1f, layerMask);
        // If no near probe finds ground, a farther set starts 5 units on and casts 10 units down.
        // No ground there turns the heading 90 degrees, while ground on only one side turns it 5
        // degrees toward that side.
        if (!isGroundAhead && !isGroundLeft && !isGroundRight)
        {
            pos += normalized * 5f;

            bool isGroundAhead2 = Physics.Raycast(pos + normalized * 3, Vector3.down, out hit, 10f, layerMask);
            bool isGroundLeft2 = Physics.Raycast(pos - this.input.transform.right * 6, Vector3.down, out hit, 10f, layerMask);
            bool isGroundRight2 = Physics.Raycast(pos + this.input.transform.right * 6, Vector3.down, out hit, 10f, layerMask);

            if (!isGroundAhead2 && !isGroundLeft2 && !isGroundRight2)
            {
                this.input.Direction = Quaternion.Euler(0f, 90f, 0f) * this.input.Direction;
            }
            else if (isGroundLeft2 ^ isGroundRight2)
            {
                if (isGroundLeft2)
                    this.input.Direction = leftTurn * this.input.Direction;
                if (isGroundRight2)
                    this.input.Direction = rightTurn * this.input.Direction;
            }
        }
        else
        {
            if (!isGroundAhead)
            {
                bool turnLeft = Random.value < 0.5f;
                // Swapping x and z with one sign flipped rotates the heading 90 degrees to a
                // random side; turning left from (1,0,0) gives (0,0,1).
                this.input.Direction = new Vector3(1 * (turnLeft ? -1 : 1) * input.Direction.z, input.Direction.y, input.Direction.x * (turnLeft ? +1 : -1));
                // Zeroing the timer delays the next random heading by a full interval, so this
                // turn is not overwritten at once.
                timer = 0;
            }
            // With ground on only one side, the heading turns 5 degrees toward the side that has
            // ground.
            if (isGroundLeft ^ isGroundRight)
            {
                if (!isGroundLeft)
                {
                    this.input.Direction = rightTurn * this.input.Direction;
                }
                else
                {
                    this.input.Direction = leftTurn * this.input.Direction;
                }
            }
        }


        // These lines show the ahead, left and right probe points in the Scene view, each drawn 1
        // unit down.
        Debug.DrawLine(pos + normalized * 3, pos + normalized * 3 + Vector3.down, Color.red);
        Debug.DrawLine(pos - this.input.transform.right * 3, pos - this.input.transform.right * 3 + Vector3.down, Color.red);
        Debug.DrawLine(pos + this.input.transform.right * 3, pos + this.input.transform.right * 3 + Vector3.down, Color.red);
    }

    protected virtual void ThoughtShooting()
    {
        SnowBall snowBall = character.heldBall;

        if (snowBall == null)
            return;
        // The threshold is drawn again between 1 and 2.5 on each tick, so a ball of size 2 is shot
        // on some ticks and held on others.
        bool isBigEnough = (snowBall.Size > Random.Range(1f, 2.5f));
        if (isBigEnough)
        {
            character.Shoot();
        }
    }
}
