/*
 * Protocol Buffers enum contracts for the networked maze game: local message kinds, arrow
 * directions, event types and role actions. Each member carries a ProtoEnum attribute whose Name
 * and Value repeat its C# name and number, tying protobuf-net's schema to the code. Protobuf
 * writes enum fields as their numbers, so changing a value breaks messages exchanged with any peer
 * built from the same contract.
 */
namespace com.vector.NetworkData
{
    /// <summary>
    /// Local message kinds; NULL holds the zero value and JOIN through PLAYER_EVENT run from 1 to
    /// 4.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = @"LocalMsgType")]
    public enum LocalMsgType
    {
        [ProtoBuf.ProtoEnum(Name = @"NULL", Value = 0)]
        NULL = 0,
        [ProtoBuf.ProtoEnum(Name = @"JOIN", Value = 1)]
        JOIN = 1,
        [ProtoBuf.ProtoEnum(Name = @"LEAVE", Value = 2)]
        LEAVE = 2,
        [ProtoBuf.ProtoEnum(Name = @"HEARTBEAT", Value = 3)]
        HEARTBEAT = 3,
        [ProtoBuf.ProtoEnum(Name = @"PLAYER_EVENT", Value = 4)]
        PLAYER_EVENT = 4,
    }

    /// <summary>
    /// Directions are numbered clockwise from Up, so a clockwise quarter turn is (value + 1) mod 4,
    /// e.g. Left 3 + 1 = 4, which wraps to Up 0.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = @"MazeArrow")]
    public enum MazeArrow
    {

        [ProtoBuf.ProtoEnum(Name = @"Up", Value = 0)]
        Up = 0,
        [ProtoBuf.ProtoEnum(Name = @"Right", Value = 1)]
        Right = 1,
        [ProtoBuf.ProtoEnum(Name = @"Down", Value = 2)]
        Down = 2,
        [ProtoBuf.ProtoEnum(Name = @"Left", Value = 3)]
        Left = 3
    }

    /// <summary>
    /// Event kinds are numbered 0 to 6 with no gaps, CHECK_TIME first and REMATCH last.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = @"MazeEventType")]
    public enum MazeEventType
    {

        [ProtoBuf.ProtoEnum(Name = "CHECK_TIME", Value = 0)]
        CHECK_TIME = 0,
        [ProtoBuf.ProtoEnum(Name = @"SEED", Value = 1)]
        SEED = 1,
        [ProtoBuf.ProtoEnum(Name = @"CHECK_GAMEINIT", Value = 2)]
        CHECK_GAMEINIT = 2,
        [ProtoBuf.ProtoEnum(Name = @"PLAY_START", Value = 3)]
        PLAY_START = 3,
        [ProtoBuf.ProtoEnum(Name = @"PLAY_EVENT", Value = 4)]
        PLAY_EVENT = 4,
        [ProtoBuf.ProtoEnum(Name = @"CHALLENGEREPLY", Value = 5)]
        CHALLENGEREPLY = 5,
        [ProtoBuf.ProtoEnum(Name = @"REMATCH", Value = 6)]
        REMATCH = 6
    }

    /// <summary>
    /// Role actions are numbered 0 to 20 with no gaps; the Name strings are the schema names, so
    /// spellings such as SPEEDMODFILY stay exactly as written.
    /// </summary>
    [ProtoBuf.ProtoContract(Name = @"MazeRoleEvent")]
    public enum MazeRoleEvent
    {
        
        [ProtoBuf.ProtoEnum(Name = @"MOVE", Value = 0)]
        MOVE = 0,
        [ProtoBuf.ProtoEnum(Name = @"SPEEDMODFILY", Value = 1)]
        SPEEDMODFILY = 1,
        [ProtoBuf.ProtoEnum(Name = @"FALLDOWN", Value = 2)]
        FALLDOWN = 2,
        [ProtoBuf.ProtoEnum(Name = @"DIE", Value = 3)]
        DIE = 3,
        [ProtoBuf.ProtoEnum(Name = @"REBORN", Value = 4)]
        REBORN = 4,
        [ProtoBuf.ProtoEnum(Name = @"WIN", Value = 5)]
        WIN = 5,
        /// <summary>
        /// These two keep mixed case in both the C# and the wire names.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = @"TrusteeshipIn", Value = 6)]
        TrusteeshipIn = 6,
        [ProtoBuf.ProtoEnum(Name = @"TrusteeshipOut", Value = 7)]
        TrusteeshipOut = 7,
        [ProtoBuf.ProtoEnum(Name = @"INVOKE_VERTIGO", Value = 8)]
        INVOKE_VERTIGO = 8,
        [ProtoBuf.ProtoEnum(Name = @"VERTIGOIN", Value = 9)]
        VERTIGOIN = 9,
        [ProtoBuf.ProtoEnum(Name = @"VERTIGOOUT", Value = 10)]
        VERTIGOOUT = 10,
        [ProtoBuf.ProtoEnum(Name = @"INVOKE_BOMB", Value = 11)]
        INVOKE_BOMB = 11,
        [ProtoBuf.ProtoEnum(Name = @"BOMB", Value = 12)]
        BOMB = 12,
        [ProtoBuf.ProtoEnum(Name = @"INVOKE_SLOWSPEED", Value = 13)]
        INVOKE_SLOWSPEED = 13,
        [ProtoBuf.ProtoEnum(Name = @"SLOWSPEED", Value = 14)]
        SLOWSPEED = 14,
        [ProtoBuf.ProtoEnum(Name = @"EMOJI", Value = 15)]
        EMOJI = 15,
        [ProtoBuf.ProtoEnum(Name = @"GOLD", Value = 16)]
        GOLD = 16,
        [ProtoBuf.ProtoEnum(Name = @"INVOKE_FLASH", Value = 17)]
        INVOKE_FLASH = 17,
        [ProtoBuf.ProtoEnum(Name = @"FLASHIN", Value = 18)]
        FLASHIN = 18,
        [ProtoBuf.ProtoEnum(Name = @"INVOKE_FASTSPEED", Value = 19)]
        INVOKE_FASTSPEED = 19,
        /// <summary>
        /// Adding a member after INVOKE_HELP at 21 leaves every existing wire value unchanged.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = @"INVOKE_HELP", Value = 20)]
        INVOKE_HELP = 20,
    }
}
