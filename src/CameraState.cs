/*
 * Moves the camera between title and in-game poses and switches the follow rig on or off as game
 * states start. index stops a preset that is already in use from being applied again. When a
 * result starts in kill-cam mode, the rig follows whoever last hit the player until that character
 * dies.
 */
using System;
using UniRx;
using UnityEngine;
using HyperCasual;

public class CameraState : MonoBehaviour
{
    [SerializeField]
    BallHolderController Player = null;
    [SerializeField]
    Camera camera = null;
    [SerializeField]
    CameraRig cameraRig;

    [Serializable]
    class CameraSetting
    {
        public Vector3 position;
        public Vector3 rotation;
        public float FieldOfView;
    }

    [SerializeField]
    CameraSetting InTitleSetting = null;
    [SerializeField]
    CameraSetting InGameSetting = null;

    int index = -1;

    /// <summary>
    /// Kill-cam needs the setting to be on and a playerOrder of 2 or more.
    /// </summary>
    bool isKillCamMode => SingletonMonoBehaviour<SettingManager>.Instance.EnableKillCameraResult && !(SingletonMonoBehaviour<ScoreManager>.Instance.playerOrder < 2);

    void Awake()
    {
        // Awake sets the title pose before any state event can arrive.
        ChangeTitleState();
    }

    void Start()
    {
        this.cameraRig.enabled = false;

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            this.cameraRig.enabled = false;
            ChangeTitleState();
            return;
        });

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            this.cameraRig.enabled = true;
            this.cameraRig.ChangeTarget(Player.transform);
            ChangeGameState();
            return;
        });

        StateManager.Success.OnStart.Subscribe(_ => this.cameraRig.enabled = false);

        StateManager.LosePlayer.OnStart.Subscribe(_ => this.cameraRig.enabled = false);

        StateManager.Result.OnStart.Subscribe(_ =>
        {
            var lastBlowPlayer = Player.lastBlowPlayer;
            if (isKillCamMode && lastBlowPlayer != null)
            {
                // A character that is already dead is not followed, and the rig stays as it was.
                if (lastBlowPlayer.isDead)
                    return;
                this.cameraRig.enabled = true;
                this.cameraRig.ChangeTarget(lastBlowPlayer.transform);
                // When the followed character dies, the rig stops and the camera stays where it
                // was.
                lastBlowPlayer.OnDead += () => this.cameraRig.enabled = false;
            }
        });
    }

    public void ChangeGameState()
    {
        if (index == 1)
            return;

        index = 1;
        ChangeState(InGameSetting);
    }

    public void ChangeTitleState()
    {
        if (index == 2)
            return;

        index = 2;

        // The rig is turned off first so that following the target does not move the camera out of
        // the title pose.
        this.cameraRig.enabled = false;
        ChangeState(InTitleSetting);
    }

    void ChangeState(CameraSetting setting)
    {
        camera.transform.position = setting.position;
        camera.transform.rotation = Quaternion.Euler(setting.rotation);
        camera.fieldOfView = setting.FieldOfView;
    }
}
