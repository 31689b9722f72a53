/*
 * Owns the list of arenas and tracks which one is active. On Start it initializes and hides each
 * arena. At each Matching start it shows the arena picked by play count and resets it. During
 * Game, Result and LosePlayer updates it breaks or shrinks that arena, as the setting chooses.
 */
using System;
using UnityEngine;
using UniRx;
using HyperCasual;

public class FieldManager : SingletonMonoBehaviour<FieldManager>
{
    [SerializeField]
    Field[] stages = null;

    [SerializeField]
    float timeOfOnePlay = 60f;

    public Field currentField { get; private set; }

    public float TimeofOnePlay => timeOfOnePlay;

    void Start()
    {
        foreach (var filed in this.stages)
        {
            filed.Init();
            filed.gameObject.SetActive(false);
        }

        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            currentField?.gameObject.SetActive(false);
            // With 3 arenas, a play count of 4 selects arena 1.
            int current = (SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount % stages.Length);
            currentField = stages[current];
            currentField.gameObject.SetActive(true);
            currentField.Reset();
        });


        StateManager.Game.OnUpdate.Subscribe(_ => UpdateStatus());
        StateManager.Result.OnUpdate.Subscribe(_ => UpdateStatus());
        StateManager.LosePlayer.OnUpdate.Subscribe(_ => UpdateStatus());
    }

    void UpdateStatus()
    {
        if (SingletonMonoBehaviour<SettingManager>.Instance.EnableBreakField)
            currentField.UpdateStatusForBreak();
        else
            currentField.UpdateStatus();
    }
}
