/*
 * Makes the player's character shoot when the left mouse button is released during the Game
 * state's update.
 */
using UnityEngine;
using HyperCasual;
using UniRx;

[RequireComponent(typeof(BallHolderController))]
public class ShootController : MonoBehaviour
{
    [SerializeField]
    BallHolderController player = null;

    private void Start()
    {
        // The serialized reference is replaced by this object's own component, which
        // RequireComponent guarantees.
        player = GetComponent<BallHolderController>();

        StateManager.Game.OnUpdate
            .Subscribe(_ =>
            {
                if (Input.GetMouseButtonUp(0))
                    player.Shoot();
            })
            ;
    }
}
