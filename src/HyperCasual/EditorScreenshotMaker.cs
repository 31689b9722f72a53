using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// Empty component; attaching it adds no behaviour by itself.
    /// </summary>
    public class EditorScreenshotMaker : MonoBehaviour
    {
    }
}
