/*
 * Runs the game's screen flow as a state machine. Each State carries subjects for entry, exit and
 * per-frame callbacks, and this MonoBehaviour forwards frame calls to one static current state.
 * Allowed transitions are declared in Awake with the > and < operators; a shift to a state outside
 * the current state's set is silently ignored. Start wires the automatic moves: Init to Title
 * after two frames, LosePlayer to Result after one second, Back straight to Title, and a rating
 * prompt on leaving Success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using HyperCasual;

public class StateManager : SingletonMonoBehaviour<StateManager>
{
    /// <summary>
    /// Static, so every State's ShiftTo updates the same value; Awake sets it to Init.
    /// </summary>
    private static State current;

    public class State
    {
        public string Name {private set; get;}

        private Subject<Unit> StartSubject = new Subject<Unit>();
        private Subject<Unit> EndSubject = new Subject<Unit>();
        private Subject<Unit> UpdateSubject = new Subject<Unit>();
        private Subject<Unit> FixedUpdateSubject = new Subject<Unit>();
        private Subject<Unit> LateUpdateSubject = new Subject<Unit>();

        public State(string name) {
            Name = name;
        }

        /// <summary>
        /// States reachable from this one; membership is by reference, since State does not
        /// override equality.
        /// </summary>
        private HashSet<State> nextStates = new HashSet<State>();

        public IObservable<Unit> OnStart
        {
            get
            {
                return StartSubject;
            }
        }

        public IObservable<Unit> OnEnd
        {
            get
            {
                return EndSubject;
            }
        }

        public IObservable<Unit> OnUpdate
        {
            get
            {
                return UpdateSubject;
            }
        }

        public IObservable<Unit> OnFixedUpdate
        {
            get
            {
                return FixedUpdateSubject;
            }
        }

        public IObservable<Unit> OnLateUpdate
        {
            get
            {
                return LateUpdateSubject;
            }
        }

        public static bool operator >(State current, State next)
        {
            // a > b registers b as a target of a, and returns true only if it was already
            // registered.
            return !current.nextStates.Add(next);
        }

        public static bool operator <(State next, State prev)
        {
            // Reversed: Title < SkinUI registers SkinUI > Title, the way back.
            return prev > next;
        }

        private bool CanShiftTo(State next)
        {
            return nextStates.Contains(next);
        }

        public void ShiftTo(State next)
        {
            // The check uses this state's set, while the end event and the swap act on the static
            // current; StateManager.ShiftTo calls it on current, so the two match there.
            if (!CanShiftTo(next)) return;

            // End fires while the old state is still current and Start fires after the swap, so
            // OnStart handlers already see NowStateIs(next) as true.
            StateManager.current.EndSubject.OnNext(Unit.Default);
            StateManager.current = next;

            next.StartSubject.OnNext(Unit.Default);
        }

        public void Update()
        {
            UpdateSubject.OnNext(Unit.Default);
        }

        public void FixedUdate()
        {
            FixedUpdateSubject.OnNext(Unit.Default);
        }

        public void LateUpdate()
        {
            LateUpdateSubject.OnNext(Unit.Default);
        }
    }

    public static readonly State Init = new State("Init");
    public static readonly State Title = new State("Title");
    public static readonly State SkinUI = new State("Skin");
    public static readonly State SettingUI = new State("Skin");
    public static readonly State Matching = new State("Matching");
    public static readonly State CountDown = new State("CountDown");
    public static readonly State Game = new State("Game");
    public static readonly State LosePlayer = new State("Lose");
    public static readonly State Success = new State("Success");
    public static readonly State Result = new State("Result");
    public static readonly State RouletteUI = new State("Roulette");
    public static readonly State Back = new State("Back");


    void Awake()
    {
        Application.targetFrameRate = 60;
        // On Android the back button then quits the application.
        Input.backButtonLeavesApp = true;

        current = Init;

        {
            // Becomes true if any pair below was already registered, as the > operator reports.
            bool error = false;

            error |= Init > Title;
            error |= Title > SkinUI;
            error |= Title < SkinUI;
            error |= Title > SettingUI;
            error |= Title < SettingUI;
            error |= Title > Matching;
            error |= Matching > CountDown;
            error |= CountDown > Game;
            error |= Game > LosePlayer;
            error |= Game > Success;
            error |= LosePlayer > Result;
            error |= Success > Result;
            error |= Result > RouletteUI;
            error |= Result > Back;
            error |= RouletteUI > Back;
            error |= Back > Title;
        }
    }

    void Start()
    {
        // Waits two frames before leaving Init for Title.
        Observable.TimerFrame(2).Subscribe(_ => {
            ShiftTo(Title);
        });

        // The one-second delay keeps the lose state showing before Result.
        LosePlayer.OnStart
            .Delay(TimeSpan.FromSeconds(1))
            .Subscribe(_ => {
            ShiftTo(StateManager.Result);
        });

        Back.OnStart.Subscribe(_ => {
            ShiftTo(StateManager.Title);
        });

        // OnEnd fires when leaving Success, that is, when shifting to Result, its only declared
        // target.
        Success.OnEnd.Subscribe(_ => {

            //レート表示条件判定は下記の通り。
            if (SingletonMonoBehaviour<ScoreManager>.Instance.playerOrder == 1 && SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount >= SingletonMonoBehaviour<SettingManager>.Instance.PlayCountForFistRating)
            {
                // With a threshold of 5, a first place on the fifth or any later play shows the
                // dialog; second place never does.
                HyperCasual.SettingsObject<HyperCasual.Store.Rate.RateManager>.Instance.ShowRateDialog();
            }
        });
    }

    void Update()
    {
        // Per-frame calls go only to the current state, so OnUpdate subscribers of other states
        // stay idle.
        current.Update();
    }

    void FixedUpdate(){
        current.FixedUdate();
    }

    void LateUpdate(){
        current.LateUpdate();
    }

    /// <summary>
    /// Waits sec seconds, then requests the shift to Title, which takes effect only if the current
    /// state allows Title.
    /// </summary>
    IEnumerator Timer(float sec)
    {
        yield return new WaitForSeconds(sec);
        ShiftTo(Title);
    }

    public void ShiftTo(State next)
    {
        current.ShiftTo(next);
    }

    public bool NowStateIs(State dest)
    {
        return current == dest;
    }
}
