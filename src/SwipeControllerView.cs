/*
 * Shows the input's direction as a UI arrow, turned to its x-z heading and pushed out by up to
 * half the rig width according to its magnitude.
 */
using UnityEngine;

// デバッグシーン用の操作性確認用
public class SwipeControllerView : MonoBehaviour
{
    // プレイヤーのキャラクターが見るべきインターフェース
    // AIでもない人が見る必要はない
    [SerializeField]
    ISnowBallInput input = null;

    [SerializeField]
    RectTransform arrawRig = null;
    [SerializeField]
    RectTransform arraw = null;

    void Update()
    {
        var v = input.Direction;

        var angle = Mathf.Atan2(v.z, v.x) * Mathf.Rad2Deg;
        var length = v.magnitude * arrawRig.rect.width * 0.5f;
        if (v.magnitude <= 0)
        {
            // A zero vector has no angle, so the arrow rests at 90 degrees with zero length.
            angle = 90;
            length = 0;
        }

        arrawRig.rotation = Quaternion.Euler(0, 0, angle);
        arraw.localPosition = new Vector3(length, 0, 0);
    }
}
