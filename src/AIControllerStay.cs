/*
 * Holds an AI character still by zeroing its direction every frame, skipping the base steering and
 * shooting.
 */
using UnityEngine;

public class AIControllerStay : AIControllerRandomWalk
{
    public override void Update()
    {
        this.input.Direction = Vector2.zero;
    }
}
