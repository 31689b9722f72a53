/*
 * Keeps the camera on a fixed direction from a target and pulls it back as the target's x scale
 * grows.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    [SerializeField]
    Transform Target = null;

    Vector3 defaultDir;
    float defaultDistance;
    float currentDistance;

    [SerializeField]
    float ratioBySize = 1f;

    void Start()
    {
        defaultDir = transform.position - Target.position;
        defaultDistance = defaultDir.magnitude * (1f - this.ratioBySize);
        defaultDir = defaultDir.normalized;
        currentDistance = defaultDistance;
    }

    void Update()
    {
        // For a start offset of 10 and a ratio of 0.5, the base distance is 5, so a scale of 1
        // gives 5 × 1.5 = 7.5.
        this.currentDistance = defaultDistance * (1f + this.ratioBySize * Target.localScale.x);
        transform.position = Target.position + defaultDir * currentDistance;
    }

    public void ChangeTarget(Transform newTarget)
    {
        this.Target = newTarget;
    }
}
