/*
 * Steers an AI character that hunts the player. With no ball it walks randomly. With a small ball
 * it backs away once within 3 units of the player. With a big enough ball it heads straight for
 * the player and shoots when nearly facing them. Each branch resets UpdateIntervalTime, so the
 * branch taken sets the delay before the next tick.
 */
using HyperCasual;
using UnityEngine;

public class AIControllerAttackPlayer : AIControllerRandomWalk
{
    protected override void UpdateAiStatus()
    {
        if (character.heldBall == null)
        {
            base.UpdateAiStatus();
            return;
        }

        // The size threshold is drawn again each tick between 1.5 and 2.5, so a ball of size 2
        // counts as small on some ticks and as big on others.
        if (character.heldBall.Size < Random.Range(1.5f, 2.5f))
        {
            UpdateIntervalTime = Random.Range(1f, 2.5f);
            var diff = this.input.transform.position - SingletonMonoBehaviour<GameRuleController>.Instance.Player.transform.position;
            if (diff.magnitude < 3f)
            {
                // diff points from the player to this character, so it steers away; the Direction
                // setter caps its length at 1.
                this.input.Direction = diff + new Vector3(Random.Range(-0.3f, 0.3f), 0f, Random.Range(-0.3f, 0.3f));
            }
            else
            {
                base.UpdateAiStatus();
            }
        }
        else
        {
            UpdateIntervalTime = Random.Range(0.1f, 0.7f);
            var direction = SingletonMonoBehaviour<GameRuleController>.Instance.Player.transform.position - this.input.transform.position;
            direction.y = 0f;
            direction = direction.normalized;
            this.input.Direction = direction;
        }
    }

    protected override void ThoughtShooting()
    {
        if (character?.heldBall == null)
            return;

        if (character.heldBall.Size < Random.Range(1.5f, 2.5f))
            return;

        var direction = (SingletonMonoBehaviour<GameRuleController>.Instance.Player.transform.position - this.input.transform.position).normalized;

        // A dot product above 0.95 between unit vectors means the facing is within about 18
        // degrees of the player.
        if (Vector3.Dot(direction, input.transform.forward) > 0.95)
        {
            character.Shoot();
        }
        UpdateIntervalTime = Random.Range(1f, 2.5f);
    }
}
