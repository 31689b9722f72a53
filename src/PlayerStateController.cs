/*
 * Ties the local player's BallHolderController to game phases. The body stays kinematic outside
 * play. Countdown parents it under the rule controller, resets its pose and queues a starting
 * ball, and the game state drives its fixed step. Controller events map to haptic feedback, and
 * ChangeSkin swaps the visual model.
 */
using HyperCasual;
using HyperCasual.Vibration;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(BallHolderController))]
public class PlayerStateController : SingletonMonoBehaviour<PlayerStateController>
{
    private BallHolderController player;

    private Model skinModel;

    private void Awake()
    {
        this.player = GetComponent<BallHolderController>();
        this.player.GetComponent<Rigidbody>().isKinematic = true;

        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            // Matching copies the rank from the score manager. When no name is set, the player
            // gets a random number from 1 to 999.
            player.Rank = ScoreManager.Instance.Rank;

            if (string.IsNullOrEmpty(player.PlayerName))
            {
                player.PlayerName = "Player " + Random.Range(1,1000);
            }
        }
        );
        
        StateManager.CountDown.OnStart
            .Subscribe(_ => { 
                this.transform.SetParent(GameRuleController.Instance.transform);
                this.player.GetComponent<Rigidbody>().isKinematic = false;

                this.player.initAttitude();
                this.player.SetSnowBall();
            });

        // Movement and ground checks run only in the game state. During countdown the body
        // simulates physics but gets no steps.
        StateManager.Game.OnFixedUpdate
            .Subscribe(_ => {
                this.player._FixedUpdate();
            });

        StateManager.Result.OnEnd
            .Subscribe(_ => {
                // Spare lives do not carry over past a result.
                this.player.LifeCount = 0;
            });

        StateManager.Back.OnEnd
            .Subscribe(_ => {
                this.player.initAttitude();
                player.GetComponent<Rigidbody>().isKinematic = true;
            });

        player.OnJumping += (dir) => {
            // Impulse magnitude picks the strength: above 3000 is heavy, above 1500 up to 3000 is
            // medium, and anything else is light, so 2000 gives medium.
            var power = dir.magnitude;
            if(power > 3000)
            {
                SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);  
            }
            else if(power > 1500)
            {
                SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactMedium);  
            }
            else
            {
                SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
            }
        };
        player.OnHitSnowballToPlayer += () => {
            SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);  
        };
        player.OnHitSnowballToSnowball += () => {
            SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        };
        player.OnDead += () => {
            SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.NotificationFailure);  
        };
    }

    public void ChangeSkin(Model newModel)
    {
        // Unity defers Destroy to the end of the frame, so the old model unhooks its handlers
        // after the new one has registered.
        if(skinModel != null)
            Destroy(this.skinModel.gameObject);

        this.skinModel = newModel;
        skinModel.RegisterController(this.player);
    }
}
