/*
 * Creates the shared pools for snowballs, crash and blow particles and wheel trails, parented
 * under this object, and in Awake starts preloading each one with counts scaled by the participant
 * count.
 */
using UnityEngine;
using HyperCasual;
using UniRx;

public class PoolManager : SingletonMonoBehaviour<PoolManager> {
    [SerializeField]
    SnowBall snowballPrefab;

    [SerializeField]
    ParticleForPool snowballCrashEffectPrefab;

    [SerializeField]
    ParticleForPool blowEffectPrefab;

    [SerializeField]
    TrailForPool wheelTrailPrefab;

    public ComponentPool<SnowBall> snowballPool { get; private set; }
    public ComponentPool<ParticleForPool> crashEffectPool { get; private set; }
    public ComponentPool<ParticleForPool> blowEffectPool { get; private set; }
    public ComponentPool<TrailForPool> wheelTrailPool { get; private set; }

    void Awake()
    {
        snowballPool = new ComponentPool<SnowBall>(transform, snowballPrefab);
        crashEffectPool = new ComponentPool<ParticleForPool>(transform, snowballCrashEffectPrefab);
        blowEffectPool = new ComponentPool<ParticleForPool>(transform, blowEffectPrefab);
        wheelTrailPool = new ComponentPool<TrailForPool>(transform, wheelTrailPrefab);

        // Preload counts scale with GameRuleController.PlayerNum. With 4 enemies, PlayerNum is 5,
        // giving 15 snowballs, 25 crash effects, 15 blow effects and 30 trails. The empty
        // subscription ignores the preload's output.
        snowballPool.PreloadAsync(SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum * 3, 1).Subscribe(_=> { });
        crashEffectPool.PreloadAsync(SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum * 5, 1).Subscribe(_ => { });
        blowEffectPool.PreloadAsync(SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum * 3, 1).Subscribe(_ => { });
        wheelTrailPool.PreloadAsync(SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum * 3 * 2, 1).Subscribe(_ => { });

    }
}
