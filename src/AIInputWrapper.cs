/*
 * Input source for an AI-controlled character. On Start it finds the character and the
 * FieldCollider layer and picks a behaviour, then forwards each frame's Update to that behaviour.
 * The public Direction setter exposes the base class's protected one, so behaviours can write
 * headings, which are still capped at length 1.
 */
using UnityEngine;

// AIの状態となったキャラクターの操作をするクラス
// AI処理切り替え含む
public class AIInputWrapper : ISnowBallInput
{
    int layerMask;

    AIControllerRandomWalk ai;
    BallHolderController character;

    new public Vector3 Direction
    {
        get
        {
            return base.Direction;
        }
        set
        {
            base.Direction = value;
        }
    }

    void Start()
    {
        character = GetComponent<BallHolderController>();
        layerMask = LayerMask.GetMask("FieldCollider");

        // 初期AIの設定
        ChangeAI();
    }

    void Update()
    {
        this.ai.Update();
    }

    public enum AiType
    {
        Random = 0,
        Stay = 1,
        RandomWalk = 2,
        AttackPlayer = 3, // 難易度高
    }

    /// <summary>
    /// AIの種類を切り替える
    /// </summary>
    public void ChangeAI(AiType type = AiType.Random)
    {
        if (type == AiType.Random)
        {
            // Random.Range on ints excludes its upper bound, so the +1 lets it pick RandomWalk or
            // AttackPlayer; Stay is used only when asked for.
            type = (AiType)Random.Range((int)AiType.RandomWalk, (int)AiType.AttackPlayer + 1);
        }

        switch (type)
        {
            case AiType.RandomWalk:
                ai = new AIControllerRandomWalk();
                break;
            case AiType.AttackPlayer:
                ai = new AIControllerAttackPlayer();
                break;
            case AiType.Stay:
                ai = new AIControllerStay();
                break;
        }
        // Init takes the character and layer mask set in Start, so the behaviour needs Start to
        // have run first.
        ai.Init(this, character, this.layerMask);
    }
}
