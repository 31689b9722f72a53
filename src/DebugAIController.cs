using UnityEngine;
using HyperCasual;

// シュミレーター用のキャラクター操作デバイス
public class DebugAIController : ISnowBallInput
{
    void Start()
    {
        // Magnitude is about 0.087, under 1, so the setter keeps it as is.
        Direction = Vector3.one*0.05f;
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 1 degree per frame, moving in a circle.
        Direction = Quaternion.Euler(0, 1f, 0) * Direction;
    }
}
