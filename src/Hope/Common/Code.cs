// The game's shared protocol library (own code): operation, event and parameter codes.
namespace Hope.Common.Code
{
    /// <summary>
    /// Photon operation codes. OperationEvent is the carrier: every OperationEventCode request goes out
    /// as this operation, its code a short under ParameterCode.SubOperationCode, its arguments under 0, 1, 2…
    /// </summary>
    public enum OperationCode : byte
    {
        OperationEvent = 1,
        Auth = 2,
        EnterGame = 3,
        CreatePlayer = 4,
        Logout = 5,
        SetBattleVideoDone = 6,
        AcceptConfirmPanel = 7,
    }

    /// <summary>
    /// Photon event codes. SubEvent is the carrier: every SubEventCode event arrives as this event, its code
    /// a short under ParameterCode.SubOperationCode, its own parameters beside it.
    /// </summary>
    public enum EventCode : byte
    {
        SubEvent = 1,
        OpenUiNode = 2,
        OpenNpcMenu = 3,
        OpenAlertPanel = 4,
        OpenConfirmPanel = 5,
        OpenMessagePop = 6,
        SendSignal = 7,
        Message = 8,
        提示操作 = 9,
        任意入侵成功 = 10,
        FightEvent = 11,
    }

    /// <summary>
    /// Return codes of operation responses. Constants rather than an enum, since they are compared with the
    /// short ReturnCode; any code other than OK is a failure.
    /// </summary>
    public static class ErrorCode
    {
        public const short OK = 0;
        public const short VersionNotValid = 1;
        public const short AuthFailed = 2;
        public const short CrossServerLogin = 3;
        public const short NoPlayer = 4;
    }

    /// <summary>
    /// Requests sent with OperationCode.OperationEvent, numbered by screen in blocks of ten. 9080 stays
    /// free: the 种族 detail screen sends it as a raw code (种族 reset). The equipment module uses its own
    /// range, see OperationEventCode_Hongang.
    /// </summary>
    public enum OperationEventCode : short
    {
        上报客户端状态 = 1,
        通知服务器游戏前台运行 = 2,

        R_人物信息 = 20,
        R_货币更新 = 21,
        R_角色改名 = 22,
        改名 = 23,
        洪荒_获取自己的信息 = 24,
        洪荒_获取人物属性 = 25,
        R_TAP_打开评论 = 26,

        R_查询洪荒活动列表 = 30,
        R_打开战报 = 31,
        R_boss挑战_怪物ID = 32,
        洪荒_发起战斗 = 33,
        HonghuangAreaBattleArea = 34,
        HonghuangAreaBattleStart = 35,
        HonghuangAreaBattleStop = 36,
        HonghuangAreaBattleSign = 37,
        HonghuangAreaBattleAdvertisement = 38,

        ItemList = 40,
        ItemGet = 41,
        Item_Use = 42,

        EquipmentEquip = 50,
        EquipmentLock = 51,
        EquipmentUnLock = 52,
        EquipmentSale = 53,

        HonghuangList = 60,
        HonghuangUpgrade = 61,
        技能装备 = 62,
        技能卸下 = 63,
        技能升级 = 64,
        技能一键重置 = 65,

        洪荒_法宝列表 = 70,
        法宝详情 = 71,
        法宝装备 = 72,
        法宝卸下 = 73,
        法宝升级 = 74,
        法宝一键重置 = 75,

        FormationList = 80,
        Formation_Enable = 81,
        R_阵法装备 = 82,
        R_阵法卸下 = 83,
        R_阵法升级 = 84,

        洪荒_修行列表 = 90,
        洪荒_升级修行 = 91,

        洪荒_种族 = 100,
        洪荒_种族装备 = 101,
        洪荒_种族卸下 = 102,
        洪荒_种族升级 = 103,

        洪荒_商店商品列表 = 110,
        洪荒_兑换商品 = 111,
        ResourceMallBuyMallItems = 112,

        获取神魂背包 = 120,
        神魂合成 = 121,
        洪荒_神魂升级 = 122,

        洪荒_羁绊 = 130,

        排行榜_通天塔排行榜 = 140,

        TotalPayList = 150,
        FuliLunniu = 151,
    }

    /// <summary>
    /// Equipment requests, sent cast to OperationEventCode; 2001 and up, a range no OperationEventCode
    /// member uses.
    /// </summary>
    public enum OperationEventCode_Hongang : short
    {
        Item_Equipment_Active_Get = 2001,
        Item_Equipment_Inactive_Get = 2002,
        Item_Equipment_Inactive_Active = 2003,
        Item_Equipment_Onekey = 2004,
    }

    /// <summary>
    /// Sub-events received with EventCode.SubEvent, numbered by screen in the same blocks of ten as
    /// OperationEventCode. The equipment module uses its own range, see SubEventCode_Hongang.
    /// </summary>
    public enum SubEventCode : short
    {
        Ui_打开视图 = 1,
        界面_关闭全部 = 2,
        重置断开原因 = 3,
        打开浏览器 = 4,
        打开淘宝 = 5,
        打开QQ群 = 6,
        任务对话_展示 = 7,
        提示_获得活动 = 8,
        任务答题 = 9,
        道具_输入使用数量 = 10,

        GT_查询洪荒人物信息 = 20,
        GT_货币更新 = 21,
        GT_TAP_打开评论 = 22,
        洪荒_人物信息 = 23,
        洪荒_人物属性 = 24,
        货币_更新 = 25,

        GT_查询洪荒活动列表 = 30,
        洪荒_怪物列表 = 31,
        HonghuangAreaBattleActivation = 32,

        C_S_ItemList = 40,
        C_S_ItemGet = 41,

        C_S_EquipmentGet = 50,

        HonghuangList = 60,
        详情_技能 = 61,

        洪荒_法宝列表 = 70,
        详情_法宝 = 71,

        C_S_ZhenfaList = 80,
        GT_阵法详情 = 81,

        洪荒_修行列表 = 90,

        洪荒_种族列表 = 100,
        洪荒_种族详情 = 101,

        洪荒_商店商品列表 = 110,
        DetailList = 111,

        发送玩家神魂列表 = 120,
        洪荒_神魂详情 = 121,

        洪荒_羁绊列表 = 130,

        排行榜_通天塔排行榜 = 140,

        TotalPayList = 150,
        FuliLunniuShowAd = 151,
    }

    /// <summary>
    /// Equipment sub-events, cast to SubEventCode; 2001 and up, a range no SubEventCode member uses.
    /// </summary>
    public enum SubEventCode_Hongang : short
    {
        Item_Equipment_Inactive_Result = 2001,
        Item_Equipment_Active_Result = 2002,
        Item_Equipment_Inactive_Delete_Result = 2003,
        Item_Equipment_Active_Delete_Result = 2004,
        Item_Equipment_Active_Add_Result = 2005,
        Item_Equipment_Inactive_Add_Result = 2006,
        Item_Equipment_Onekey_Result = 2007,
    }

    /// <summary>
    /// Named parameter keys, 101 and up: the screens also read raw keys 0–20 and 100 from the same
    /// dictionaries, ParameterKey uses 30–42 and BattleParameterCode 1–19 (SourceEnt sits beside those).
    /// </summary>
    public enum ParameterCode : byte
    {
        SubOperationCode = 101,

        Id = 102,
        ID = 103,
        Name = 104,
        Level = 105,
        LEVEL = 106,
        Message = 107,
        MESSAGE = 108,
        Type = 109,
        Result = 110,
        Status = 111,
        Time = 112,
        Icon = 113,
        Gold = 114,
        EventId = 115,
        ContentId = 116,
        Monster = 117,
        TitleType = 118,
        ShowQQ = 119,
        ArrayList = 120,
        LIST = 121,
        HAVE = 122,
        OBJECT_NAME = 123,
        CATEGORY = 124,
        DESCRIPTION = 125,
        ISUSED = 126,
        QUALITYTYPE = 127,
        QualityTypeCode = 128,
        NumberToUpgrade = 129,
        提升的属性 = 130,

        BattleCamp = 131,
        BattleRound = 132,
        BattleRoundPhase = 133,
        BehaviorList = 134,
        SourceEnt = 135,
        UnitSnapshotArray = 136,
        UnitSnapshotArray2 = 137,
        UnitSupporter = 138,
        HostStatesManange = 139,
        SupportEnabled = 140,
        VideoUrl = 141,
    }

    /// <summary>
    /// Keys of the list screens (种族, 神魂, 羁绊): 30–42, clear of the raw keys and of ParameterCode.
    /// </summary>
    public static class ParameterKey
    {
        public const byte List = 30;
        public const byte ListItemId = 31;
        public const byte ListItemType = 32;
        public const byte ListItemName = 33;
        public const byte ListItemLevel = 34;
        public const byte ListItemOwnedNumber = 35;
        public const byte ListItemNeededNumber = 36;
        public const byte ListItemQualityCode = 37;
        public const byte ListItemIsUsed = 38;
        public const byte ListAttributeList = 39;
        public const byte ListAttributeName = 40;
        public const byte ListAttributeValue = 41;
        public const byte InteractPrice = 42;
    }

    /// <summary>
    /// Keys of the equipment dictionaries: the item fields (0 id, 3 name, 4 level, 7 quality, 14 part,
    /// 15 lock), then Items, Page and TotalPage.
    /// </summary>
    public enum DicReadCode_Hongang : byte
    {
        ObjectId = 0,
        Name = 3,
        Level = 4,
        Quality = 7,
        Equipment_Type = 14,
        IsLock = 15,
        Items = 16,
        Page = 17,
        TotalPage = 18,
    }

    /// <summary>
    /// Keys of a skill list row, on the same layout as the raw-keyed rows of the other lists
    /// (0 id, 2 category, 3 name, 4 level, 5 count, 7 quality, 13 in use).
    /// </summary>
    public enum NodeDataCode : byte
    {
        Id = 0,
        Category = 2,
        Name = 3,
        Level = 4,
        Times = 5,
        QualityTypeCode = 7,
        Equip = 13,
    }

    /// <summary>
    /// Keys of a shop detail result row, like the raw-keyed gain rows (1 name, 2 value).
    /// </summary>
    public enum ResultCode : byte
    {
        Name = 1,
        Result = 2,
    }

    /// <summary>
    /// Keys of a battle unit snapshot and of a battle behaviour: 1–19, clear of ParameterCode.SourceEnt.
    /// </summary>
    public enum BattleParameterCode : byte
    {
        UnitId = 1,
        UnitName = 2,
        Title = 3,
        ModelType = 4,
        UnitLevel = 5,
        Hp = 6,
        HpMax = 7,
        Mp = 8,
        MpMax = 9,
        Buffs = 10,
        SpeechBubbles = 11,
        Star = 12,
        Stage = 13,
        BottomEffectType = 14,
        WeaponEffectType = 15,
        BehaviorType = 16,
        Target = 17,
        EffectType = 18,
        ShowType = 19,
    }

    /// <summary>
    /// Kind of an EventCode.FightEvent, a byte under ParameterCode.SubOperationCode.
    /// </summary>
    public enum FightEventCode : byte
    {
        BattleBegin = 1,
        BattleEnd = 2,
        BattleRoundSingle = 3,
        InputStateChange = 4,
        BattleInventory = 5,
        BattleVideo = 6,
    }

    public enum BattleClientBehaviorTypeCode : byte
    {
        Unknown = 0,
        Round = 1,
        AttackMelee = 2,
        Hurt = 3,
        BuffChange = 4,
        GroupMagic = 5,
        RoundEnd = 6,
        Leave = 7,
        Enter = 8,
        SummonBattalion = 9,
        SummonDisassemble = 10,
        AttributeChange = 11,
        Step = 12,
    }

    /// <summary>
    /// What a buff change shows; the names other than NoBind and Invalid appear in the battle log.
    /// </summary>
    public enum BattleShowTypeCode : byte
    {
        NoBind = 0,
        Invalid = 1,
        暴击 = 2,
        闪避 = 3,
        格挡 = 4,
        反击 = 5,
    }

    /// <summary>
    /// Group skill effects; the name appears in the battle log.
    /// </summary>
    public enum EffectTypeCode : byte
    {
        烈焰 = 1,
        寒冰 = 2,
        雷霆 = 3,
        治疗 = 4,
    }

    public enum RoundStageTypeCode : byte
    {
        Begin = 1,
        Action = 2,
        End = 3,
    }
}
