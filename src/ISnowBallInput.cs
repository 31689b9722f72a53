/*
 * Base class for input sources; it holds a direction, and its setter scales any vector longer than
 * 1 to unit length.
 */
using UnityEngine;

// プレイヤーの操作デバイスを抽象化する
// キーボード、AI、コントローラーなど
public class ISnowBallInput : MonoBehaviour
{
    Vector3 direction;
    public Vector3 Direction
    {
        get
         => direction;
        protected set
        {
            direction = value;
            if (direction.magnitude > 1)
                direction = direction.normalized;
        }
    }
}
