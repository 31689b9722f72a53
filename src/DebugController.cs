/*
 * Debug keys: Z shifts the state manager to the game state and X shifts it to the title state.
 */
using HyperCasual;
using UnityEngine;

public class DebugController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Game);
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Title);
        }
    }
}
