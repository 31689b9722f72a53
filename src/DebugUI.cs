/*
 * Start destroys this debug panel's game object, so the serialized debug buttons and texts are
 * removed along with it as soon as it starts.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour
{
  [SerializeField] private Button SnowballMotionButton = null;
  [SerializeField] private Text SnowballMotionText = null;
  [SerializeField] private Button StageShrinkModeButton = null;
  [SerializeField] private Text StageShrinkText = null;
  [SerializeField] private Button OpenRouletteButton = null;
  [SerializeField] private Button AdsRemoverButton = null;
  // Start is called before the first frame update
  void Start()
  {
    //テスト機能を付けるのでとりあえず壊す
    Destroy(gameObject);
  }
}
