// The game's shared protocol library (own code): battle ids and entities sent by the server.
using System;
using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    public enum BattleCamp : byte
    {
        RedParticipant = 1,
        BlueParticipant = 2,
    }

    /// <summary>
    /// A unit in a battle: its camp and its number in that camp. A Photon custom type, 3 bytes on the
    /// wire: camp, then the number little-endian.
    /// </summary>
    public readonly struct BattleUnitId : IEquatable<BattleUnitId>
    {
        public BattleUnitId(BattleCamp camp, short number)
        {
            Camp = camp;
            Number = number;
        }

        public BattleCamp Camp { get; }
        public short Number { get; }

        public bool IsValid() => Number > 0;

        public bool Equals(BattleUnitId other) => Camp == other.Camp && Number == other.Number;
        public override bool Equals(object obj) => obj is BattleUnitId other && Equals(other);
        public override int GetHashCode() => ((byte)Camp << 16) | (ushort)Number;
        public static bool operator ==(BattleUnitId a, BattleUnitId b) => a.Equals(b);
        public static bool operator !=(BattleUnitId a, BattleUnitId b) => !a.Equals(b);
        public override string ToString() => Camp + "#" + Number;

        public static byte[] Serialize(object customObject)
        {
            var id = (BattleUnitId)customObject;
            return new[] { (byte)id.Camp, (byte)id.Number, (byte)(id.Number >> 8) };
        }

        public static object Deserialize(byte[] data)
        {
            if (data == null || data.Length != 3)
            {
                throw new ArgumentException("a BattleUnitId takes 3 bytes", nameof(data));
            }
            return new BattleUnitId((BattleCamp)data[0], (short)(data[1] | (data[2] << 8)));
        }
    }

    /// <summary>
    /// The character in a CreatePlayer reply. Keys: 1 PlayerId (int), 2 Name (string).
    /// </summary>
    public class PlayerEntity
    {
        [NetworkDataMember(Code = 1)]
        public int PlayerId { get; set; }

        [NetworkDataMember(Code = 2)]
        public string Name { get; set; }
    }

    /// <summary>
    /// A row of the tower ranking. Keys: 1 Rank (int), 2 Floor (int), 3 PlayerName (string).
    /// </summary>
    public class TowerFloorRankItem
    {
        [NetworkDataMember(Code = 1)]
        public int Rank { get; set; }

        [NetworkDataMember(Code = 2)]
        public int Floor { get; set; }

        [NetworkDataMember(Code = 3)]
        public string PlayerName { get; set; }
    }
}
