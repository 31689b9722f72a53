/*
 * Turns mouse drags into a direction. Each frame it adds the screen movement since the last frame
 * to Direction, with y mapped to z and scaled by sensitivity. For example, a 50-pixel upward move
 * adds (0,0,0.5), and the setter caps the length at 1.
 */
using UnityEngine;

// デバッグシーン用のキャラクター操作用デバイス
public class SwipeController : ISnowBallInput
{
    Vector3 prevPos;
    Vector3 currentPos;

    [SerializeField]
    float sensitivity = 0.01f;

    void Update()
    {
        UpdateMousePosition();
        UpdateController();
    }

    void UpdateMousePosition()
    {
        bool down = Input.GetMouseButtonDown(0);
        bool hold = Input.GetMouseButton(0);
        bool up = Input.GetMouseButtonUp(0);

        if (down)
        {
            prevPos = currentPos = Input.mousePosition;
        }
        if (hold)
        {
            prevPos = currentPos;
            currentPos = Input.mousePosition;
        }
        if (up)
        {
            // Releasing zeroes the direction, and matching the two positions makes the next diff
            // zero, so nothing is added back.
            prevPos = currentPos;
            Direction = Vector3.zero;
        }
    }

    void UpdateController()
    {
        Vector3 diff = currentPos - prevPos;

        diff.z = diff.y; diff.y = 0;

        Direction += diff * sensitivity;
    }
}
