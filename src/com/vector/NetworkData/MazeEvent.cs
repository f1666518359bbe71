namespace com.vector.NetworkData
{
    /// <summary>
    /// One message of a two-player race (seed, start, a role's move or event, rematch reply).
    /// The tags are the wire format; both peers must agree on them.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = @"MazeEvent")]
    public class MazeEvent
    {
        [ProtoBuf.ProtoMember(1, Name = @"id", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public ulong id;

        [ProtoBuf.ProtoMember(2, Name = @"type", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public MazeEventType type;

        [ProtoBuf.ProtoMember(3, Name = @"m_Row", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int m_Row;

        [ProtoBuf.ProtoMember(4, Name = @"m_Col", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int m_Col;

        [ProtoBuf.ProtoMember(5, Name = @"arrow", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public MazeArrow arrow;

        [ProtoBuf.ProtoMember(6, Name = @"timestamp", IsRequired = false, DataFormat = ProtoBuf.DataFormat.FixedSize)]
        public float timestamp;

        [ProtoBuf.ProtoMember(7, Name = @"roleEvent", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public MazeRoleEvent roleEvent;

        /// <summary>
        /// Carries the host's seed in a SEED event.
        /// </summary>
        [ProtoBuf.ProtoMember(8, Name = @"extraInt", IsRequired = false, DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int extraInt;

        [ProtoBuf.ProtoMember(9, Name = @"extraFloat", IsRequired = false, DataFormat = ProtoBuf.DataFormat.FixedSize)]
        public float extraFloat;

        /// <summary>
        /// The '|'-joined player info of a SEED event, a widget name, an emoji theme, or activeFlash.
        /// </summary>
        [ProtoBuf.ProtoMember(10, Name = @"extraStr", IsRequired = false, DataFormat = ProtoBuf.DataFormat.Default)]
        public string extraStr;

        [ProtoBuf.ProtoMember(11, Name = @"extraBool", IsRequired = false, DataFormat = ProtoBuf.DataFormat.Default)]
        public bool extraBool;
    }
}
