// Stand-in for the online game service's protobuf contracts that the vendored src/PVPProtobuf/PVPProtobufMessage.cs
// names as field types but does not hold.
using ProtoBuf;

namespace PVPProtobuf
{
    /// <summary>One custom-data entry.</summary>
    [ProtoContract(Name = "Pair")]
    internal class Pair { }

    /// <summary>A matched opponent.</summary>
    [ProtoContract(Name = "PlayerMiniInfo")]
    internal class PlayerMiniInfo { }

    [ProtoContract(Name = "RoomInfo")]
    internal class RoomInfo { }

    [ProtoContract(Name = "AppPlayerInfo")]
    internal class AppPlayerInfo { }
}
