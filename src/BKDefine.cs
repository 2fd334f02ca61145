/// <summary>
/// Holds the enumerations and the one constant that the game's scripts share. Most of the enums
/// bracket their values with _Begin, an alias of the first value, and _End, an alias of the last,
/// followed by a _Count or _Max that is one past the end, so code can loop over every value and
/// size arrays to fit. Each _None entry is -1, below every valid index. The audio enums index
/// BKAudioManager's source arrays directly, so their order must match the order of the clip arrays.
/// </summary>
public enum BKDirection
{
    BKDirection_None = -1,

    BKDirection_Begin = 0,

        LeftTop = BKDirection_Begin,
        RightTop,
        RightBottom,
        LeftBottom,

    BKDirection_End = LeftBottom,

    /// <summary>
    /// The four corners run clockwise from LeftTop, so BKDirection_Max is 4.
    /// </summary>
    BKDirection_Max,
};

public enum BKCharacterState
{
    BKCharacterState_None = -1,

    BKCharacterState_Begin = 0,

        Idle = BKCharacterState_Begin,
        Attack,
        Hit,
        Dead,
        Remove,

    BKCharacterState_End = Remove,

    BKCharacterState_Count,
};

public enum BKLanguage
{
    BKLanguage_None = -1,

    BKLanguage_Begin = 0,

        English = BKLanguage_Begin,
        Korean,
        Japanese,
        SimlifiedChinese,
        TraditionalChinese,

    BKLanguage_End = TraditionalChinese,

    BKLanguage_Count,
};

public enum BKItemCode
{
    BKItemCode_Laser = 0,
    BKItemCode_Sonic,
    BKItemCode_Recover,
    BKItemCode_Block,
    BKItemCode_Bomb,

    BKItemCode_Max,
};

public enum BKItemCount
{
    BKItemCount_None = 0,
};

public enum BKStageScore
{
    BKStageScore_Current = 0,
    BKStageScore_Coin = 1,
    BKStageScore_HighScore = 2,
};

public enum BKStageSlot
{
    BKStageSlot_None = -1,
    BKStageSlot_Left = 0,
    BKStageSlot_Right = 1,
};

public enum BKItemSlot
{
    BKItemSlot_Icon = 0,
    BKItemSlot_Action = 1,
};

public enum BKStoreItem
{
    BKStoreItem_Coin230 = 0,
    BKStoreItem_Coin1270,
    BKStoreItem_Coin2760,
    BKStoreItem_Coin5980,
    BKStoreItem_Coin17250,

    BKStoreItem_Max,
};

public enum BKUIAudioCode
{
    BKUIAudioCode_None = -1,

    BKUIAudioCode_Begin = 0,

        Click = BKUIAudioCode_Begin,
        Fight,
        BuyDefender,
        ControlDir,

    BKUIAudioCode_End = ControlDir,

    BKUIAudioCode_Count,
};

public enum BKBGMCode
{
    BKBGMCode_None = -1,

    BKBGMCode_Begin = 0,

        Logo = BKBGMCode_Begin,
        Ready,
        Play,
        Result,

    BKBGMCode_End = Result,

    /// <summary>
    /// There are four tracks, so BKBGMCode_Count is 4, and a BGM clip array needs that many clips
    /// to cover every code.
    /// </summary>
    BKBGMCode_Count,
};

public enum BKEnvAudioCode
{
    BKEnvAudioCode_None = -1,

    BKEnvAudioCode_Begin = 0,

        GetCoin = BKEnvAudioCode_Begin,
        GetHealth,
        StageClear,
        UFO,

    BKEnvAudioCode_End = UFO,

    BKEnvAudioCode_Count,
};

public class BKDefine
{
    // Above every max health in the tables: the bomb deals three times it, and armour adds it to
    // fill health up to the new maximum.
    public const int MAX_AGENT_HEALTH = 1000;
}
