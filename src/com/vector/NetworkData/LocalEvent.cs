namespace com.vector.NetworkData
{
    /// <summary>
    /// One message on the local-network socket: the sending player's id, the message kind and,
    /// for PLAYER_EVENT, a serialized MazeEvent.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = @"LocalEvent")]
    public class LocalEvent
    {
        [ProtoBuf.ProtoMember(1, Name = @"id", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong id;

        [ProtoBuf.ProtoMember(2, Name = @"msgType", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public LocalMsgType msgType;

        [ProtoBuf.ProtoMember(3, Name = @"playerEvent", IsRequired = false, DataFormat = ProtoBuf.DataFormat.Default)]
        public byte[] playerEvent;
    }
}
