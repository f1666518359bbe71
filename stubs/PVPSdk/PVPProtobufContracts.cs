// Stand-in for the online game service's protobuf contracts that the vendored src/PVPProtobuf/PVPProtobufMessage.cs
// names as field types but does not hold.
using System.Collections.Generic;
using ProtoBuf;

namespace PVPProtobuf
{
    /// <summary>One custom-data entry.</summary>
    [ProtoContract(Name = "Pair")]
    internal class Pair
    {
        [ProtoMember(1, IsRequired = true, Name = "key")] internal string key;
        [ProtoMember(2, IsRequired = true, Name = "value")] internal byte[] value;
    }

    /// <summary>A matched opponent.</summary>
    [ProtoContract(Name = "PlayerMiniInfo")]
    internal class PlayerMiniInfo
    {
        [ProtoMember(1, IsRequired = true, Name = "player_id")] internal ulong player_id;
        [ProtoMember(2, Name = "name")] internal string name;
        [ProtoMember(3, Name = "avatar")] internal string avatar;
    }

    [ProtoContract(Name = "RoomInfo")]
    internal class RoomInfo
    {
        [ProtoMember(1, IsRequired = true, Name = "room_id")] internal ulong room_id;
        [ProtoMember(2, Name = "random_sequence")] internal readonly List<ulong> random_sequence = new List<ulong>();
    }

    [ProtoContract(Name = "AppPlayerInfo")]
    internal class AppPlayerInfo
    {
        [ProtoMember(1, IsRequired = true, Name = "player_id")] internal ulong player_id;
        [ProtoMember(2, Name = "custom_data")] internal readonly List<Pair> custom_data = new List<Pair>();
    }
}
