/*
 * Applies day, evening or night lighting and moves to the next phase every two plays. Start works
 * out the phase from the play count: a count of 7 gives (7%6)/2 = 0, which is Day, with 7%2 = 1
 * play already used in it. Each time a Back state ends, it counts one play. At two plays it moves
 * to the next phase, and after Night it wraps round to Day.
 */
using System;
using UniRx;
using UnityEngine;
using HyperCasual;

public class LightingController : SingletonMonoBehaviour<LightingController>
{
    public enum LightTime
    {
        Day,
        Evening,
        Night
    }

    [Serializable]
    class LightSetting
    {
        public GameObject MiscObjecs;
        public Color SunColor;
        public Color SeaColor;
        public Color Ambient;
        public Color WheelTrailColor;
    }

    [SerializeField]
    Light Light;
    [SerializeField]
    Material LPWater;
    [SerializeField]
    Material WheelTrail;

    [SerializeField]
    LightSetting Day = null;
    [SerializeField]
    LightSetting Evening = null;
    [SerializeField]
    LightSetting Night = null;

    int playcount;
    int timeIndex;

    void Start()
    {
        playcount = SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount;
        timeIndex = (playcount % 6)/2;
        playcount = playcount % 2;
        ChangeLighting((LightTime)timeIndex);

        StateManager.Back.OnEnd.Subscribe(_ =>
        {
            playcount++;
            if (playcount >= 2)
            {
                playcount = 0;
                timeIndex = (timeIndex + 1) % 3; 
                ChangeLighting((LightTime)timeIndex);
            }
        });
    }

    public void ChangeLighting(LightTime time)
    {
        // Any value that matches none of the three falls back to Day.
        var setting = time == LightTime.Day ? Day :
            time == LightTime.Evening ? Evening :
            time == LightTime.Night ? Night :
            Day;

        Light.color = setting.SunColor;
        RenderSettings.ambientLight = setting.Ambient;
        LPWater.SetColor("_SunColor", setting.SunColor);
        LPWater.SetColor("_Color", setting.SeaColor);
        WheelTrail.color = setting.WheelTrailColor;

        // Only the chosen setting's extra objects stay active; the settings are compared by
        // reference.
        Day.MiscObjecs.SetActive(setting == Day);
        Evening.MiscObjecs.SetActive(setting == Evening);
        Night.MiscObjecs.SetActive(setting == Night);
    }

}
