// The game's shared protocol library (own code): game data types.
namespace Hope.Common.Meta
{
    public enum OsType : byte
    {
        Android = 1,
        IOS = 2,
        Windows = 3,
    }

    public enum PublishType : byte
    {
        Release = 0,
        Test = 1,
    }
}

namespace Hope.Common.Meta.Model
{
    /// <summary>
    /// Item quality. 绿色, 蓝色 and 红色 are other names for 绿, 蓝 and 红; the short names are declared
    /// first so that ToString gives them.
    /// </summary>
    public enum QualityTypeCode : byte
    {
        白 = 1,
        绿 = 2,
        蓝 = 3,
        红 = 4,
        绿色 = 绿,
        蓝色 = 蓝,
        红色 = 红,
    }

    /// <summary>
    /// Equipment part, numbered in the order of the part filter (whose index 0 is "all").
    /// </summary>
    public enum ItemEquipmentType : byte
    {
        武器 = 1,
        项链 = 2,
        头盔 = 3,
        护甲 = 4,
        护肩 = 5,
        护手 = 6,
        戒指 = 7,
        腰带 = 8,
        护腿 = 9,
        鞋子 = 10,
    }

    public enum TotalPayItemStatus : byte
    {
        未达成 = 0,
        可领取 = 1,
        已领取 = 2,
    }

    public class CharacterObject
    {
    }

    public class ModelObject
    {
    }
}
