/*
 * Defines protobuf-net message contracts for the room, lobby and connection messages: room cache
 * payloads, member and room custom-data updates (request, response and broadcast), random integer
 * lists, opponent matching, and a per-player connection broadcast. Each class stores its values in
 * private fields behind properties tagged with ProtoMember numbers, and those numbers, not the C#
 * names, decide the wire layout. Scalar fields have setters. Repeated fields are readonly lists
 * exposed without setters, so the deserializer adds into the existing list instances. Every class
 * implements IExtensible, so fields with tags it does not declare are kept and written back out
 * instead of being lost.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace PVPProtobuf
{
    /// <summary>
    /// Carries an integer id plus an opaque byte payload. Both fields are required, so both are
    /// always written, even when the id is 0.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_SendRoomCacheMessage_Request")]
    internal class Room_SendRoomCacheMessage_Request : IExtensible
    {
        private int _message_id;
        /// <summary>
        /// Tag 1 is encoded as a varint. Changing this tag number breaks compatibility with any
        /// peer built against tag 1.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="message_id", DataFormat=DataFormat.TwosComplement)]
        internal int message_id
        {
            get
            {
                return this._message_id;
            }
            set
            {
                this._message_id = value;
            }
        }

        private byte[] _message;
        /// <summary>
        /// Tag 2 is written as a length-delimited byte field. This class does not interpret the
        /// bytes; their format belongs to whoever builds and reads the message.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="message", DataFormat=DataFormat.Default)]
        internal byte[] message
        {
            get
            {
                return this._message;
            }
            set
            {
                this._message = value;
            }
        }

        /// <summary>
        /// Starts as null. Extensible.GetExtensionObject creates it on demand when createIfMissing
        /// is true, and it then holds any unknown tags read from the wire so that re-serializing
        /// the object keeps them.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// Implemented explicitly, so this method is reachable only through the IExtensible
        /// interface, which is how protobuf-net calls it. It is not part of the class's own member
        /// list.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Requests a change to a member's custom data. Two required integers (tags 1 and 2) are
    /// followed by four repeated fields: pairs to update, keys to delete, pairs in check_data, and
    /// keys in check_data_not_exist. Each list can be empty independently.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_UpdateMemberCustomData_Request")]
    internal class Room_UpdateMemberCustomData_Request : IExtensible
    {
        private int _update_range;
        private int _command_id;
        /// <summary>
        /// The lists are created once and never replaced. Deserialization appends to them, so
        /// merging into a reused instance adds to whatever is already there rather than replacing
        /// it; building a new object for each message avoids that.
        /// </summary>
        private readonly List<Pair> _being_updated_data = new List<Pair>();

        private readonly List<string> _being_deleted_data = new List<string>();

        private readonly List<Pair> _check_data = new List<Pair>();

        private readonly List<string> _check_data_not_exist = new List<string>();

        private IExtension extensionObject;
        /// <summary>
        /// Required tag 1, always written even when 0. The values it may take are not restricted
        /// here.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="update_range", DataFormat=DataFormat.TwosComplement)]
        internal int update_range
        {
            get
            {
                return this._update_range;
            }
            set
            {
                this._update_range = value;
            }
        }

        /// <summary>
        /// Required tag 2. The response and broadcast classes also carry a command_id, which lets
        /// the same number travel through all three messages.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="command_id", DataFormat=DataFormat.TwosComplement)]
        internal int command_id
        {
            get
            {
                return this._command_id;
            }
            set
            {
                this._command_id = value;
            }
        }

        /// <summary>
        /// Repeated tag 3. An empty list writes no bytes at all, so on the receiving side an empty
        /// list and an absent field look the same.
        /// </summary>
        [ProtoMember(3, Name="being_updated_data", DataFormat=DataFormat.Default)]
        internal List<Pair> being_updated_data
        {
            get
            {
                return this._being_updated_data;
            }
        }

        /// <summary>
        /// Repeated tag 4 holds bare string keys, with no values, unlike the Pair list at tag 3.
        /// </summary>
        [ProtoMember(4, Name="being_deleted_data", DataFormat=DataFormat.Default)]
        internal List<string> being_deleted_data
        {
            get
            {
                return this._being_deleted_data;
            }
        }

        /// <summary>
        /// Repeated tag 5. These pairs travel separately from the update and delete lists, and this
        /// class does nothing with them beyond carrying them.
        /// </summary>
        [ProtoMember(5, Name="check_data", DataFormat=DataFormat.Default)]
        internal List<Pair> check_data
        {
            get
            {
                return this._check_data;
            }
        }

        /// <summary>
        /// Repeated tag 6 holds string keys only. As with the other lists, an empty list is not
        /// sent.
        /// </summary>
        [ProtoMember(6, Name="check_data_not_exist", DataFormat=DataFormat.Default)]
        internal List<string> check_data_not_exist
        {
            get
            {
                return this._check_data_not_exist;
            }
        }

        /// <summary>
        /// Uses the same lazy extension store as the other messages in this namespace.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Reply to a member custom-data update. It carries the required command_id and
    /// custom_data_number, the updated and deleted data, the two check lists, and an optional
    /// update_range. In this message update_range sits at tag 7, not tag 1 as in the request.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_UpdateMemberCustomData_Response")]
    internal class Room_UpdateMemberCustomData_Response : IExtensible
    {
        private int _command_id;
        /// <summary>
        /// uint is encoded as a plain varint. A value of 300, for example, takes two bytes on the
        /// wire.
        /// </summary>
        private uint _custom_data_number;
        private int _update_range;
        private readonly List<Pair> _updated_data = new List<Pair>();

        private readonly List<string> _deleted_data = new List<string>();

        private readonly List<Pair> _check_data = new List<Pair>();

        private readonly List<string> _check_data_not_exist = new List<string>();

        private IExtension extensionObject;
        [ProtoMember(1, IsRequired=true, Name="command_id", DataFormat=DataFormat.TwosComplement)]
        internal int command_id
        {
            get
            {
                return this._command_id;
            }
            set
            {
                this._command_id = value;
            }
        }

        /// <summary>
        /// Required tag 2, always written, so a zero count still appears on the wire.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="custom_data_number", DataFormat=DataFormat.TwosComplement)]
        internal uint custom_data_number
        {
            get
            {
                return this._custom_data_number;
            }
            set
            {
                this._custom_data_number = value;
            }
        }

        /// <summary>
        /// Repeated tag 3. The deserializer fills this list in place.
        /// </summary>
        [ProtoMember(3, Name="updated_data", DataFormat=DataFormat.Default)]
        internal List<Pair> updated_data
        {
            get
            {
                return this._updated_data;
            }
        }

        /// <summary>
        /// Repeated tag 4 holds deleted keys as bare strings.
        /// </summary>
        [ProtoMember(4, Name="deleted_data", DataFormat=DataFormat.Default)]
        internal List<string> deleted_data
        {
            get
            {
                return this._deleted_data;
            }
        }

        /// <summary>
        /// Tags 5 and 6 mirror the request's check lists but are numbered separately in this
        /// message.
        /// </summary>
        [ProtoMember(5, Name="check_data", DataFormat=DataFormat.Default)]
        internal List<Pair> check_data
        {
            get
            {
                return this._check_data;
            }
        }

        /// <summary>
        /// Repeated tag 6, sent only when non-empty.
        /// </summary>
        [ProtoMember(6, Name="check_data_not_exist", DataFormat=DataFormat.Default)]
        internal List<string> check_data_not_exist
        {
            get
            {
                return this._check_data_not_exist;
            }
        }

        /// <summary>
        /// Optional tag 7. The DefaultValue of 0 matches the field's starting value, so a 0 is not
        /// written, and a reader that finds no tag 7 also ends up with 0. If the initializer and
        /// the DefaultValue ever differed, the two ends would disagree about an omitted value.
        /// </summary>
        [DefaultValue(0), ProtoMember(7, IsRequired=false, Name="update_range", DataFormat=DataFormat.TwosComplement)]
        internal int update_range
        {
            get
            {
                return this._update_range;
            }
            set
            {
                this._update_range = value;
            }
        }

        /// <summary>
        /// Keeps unknown tags so that forwarding the response does not drop them.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Pushes a member's custom-data change, identified by member_player_id. It has no check lists;
    /// it carries only the updated and deleted data, the counters and an optional update_range at
    /// tag 6.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_UpdateMemberCustomData_Broadcast")]
    internal class Room_UpdateMemberCustomData_Broadcast : IExtensible
    {
        /// <summary>
        /// ulong is encoded as a varint, so large ids can take up to ten bytes, while small ids
        /// take one or two.
        /// </summary>
        private ulong _member_player_id;
        private int _command_id;
        private uint _custom_data_number;
        private readonly List<Pair> _updated_data = new List<Pair>();

        private readonly List<string> _deleted_data = new List<string>();

        private int _update_range;
        private IExtension extensionObject;
        /// <summary>
        /// Required tag 1 here. In this broadcast, command_id and custom_data_number move to tags 2
        /// and 3, one place later than in the response.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="member_player_id", DataFormat=DataFormat.TwosComplement)]
        internal ulong member_player_id
        {
            get
            {
                return this._member_player_id;
            }
            set
            {
                this._member_player_id = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="command_id", DataFormat=DataFormat.TwosComplement)]
        internal int command_id
        {
            get
            {
                return this._command_id;
            }
            set
            {
                this._command_id = value;
            }
        }

        /// <summary>
        /// Required tag 3, always written.
        /// </summary>
        [ProtoMember(3, IsRequired=true, Name="custom_data_number", DataFormat=DataFormat.TwosComplement)]
        internal uint custom_data_number
        {
            get
            {
                return this._custom_data_number;
            }
            set
            {
                this._custom_data_number = value;
            }
        }

        /// <summary>
        /// Repeated tag 4, filled in place on read.
        /// </summary>
        [ProtoMember(4, Name="updated_data", DataFormat=DataFormat.Default)]
        internal List<Pair> updated_data
        {
            get
            {
                return this._updated_data;
            }
        }

        /// <summary>
        /// Repeated tag 5 holds deleted keys.
        /// </summary>
        [ProtoMember(5, Name="deleted_data", DataFormat=DataFormat.Default)]
        internal List<string> deleted_data
        {
            get
            {
                return this._deleted_data;
            }
        }

        /// <summary>
        /// Optional tag 6, default 0. The tag differs from the response's tag 7 because tag numbers
        /// are scoped to each message, not shared across them.
        /// </summary>
        [DefaultValue(0), ProtoMember(6, IsRequired=false, Name="update_range", DataFormat=DataFormat.TwosComplement)]
        internal int update_range
        {
            get
            {
                return this._update_range;
            }
            set
            {
                this._update_range = value;
            }
        }

        /// <summary>
        /// Same lazy extension handling as the classes above.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Room-level counterpart of the member update request. It has the same six tags and the same
    /// meanings for tags 1 to 6, plus an optional integer update_server_time at tag 7.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_UpdateRoomCustomData_Request")]
    internal class Room_UpdateRoomCustomData_Request : IExtensible
    {
        private int _update_range;
        private int _command_id;
        /// <summary>
        /// These lists are readonly, like the member request's, so reuse appends rather than
        /// replaces.
        /// </summary>
        private readonly List<Pair> _being_updated_data = new List<Pair>();

        private readonly List<string> _being_deleted_data = new List<string>();

        private readonly List<Pair> _check_data = new List<Pair>();

        private readonly List<string> _check_data_not_exist = new List<string>();

        private int _update_server_time;
        private IExtension extensionObject;
        [ProtoMember(1, IsRequired=true, Name="update_range", DataFormat=DataFormat.TwosComplement)]
        internal int update_range
        {
            get
            {
                return this._update_range;
            }
            set
            {
                this._update_range = value;
            }
        }

        /// <summary>
        /// Required tag 2, written even when 0.
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="command_id", DataFormat=DataFormat.TwosComplement)]
        internal int command_id
        {
            get
            {
                return this._command_id;
            }
            set
            {
                this._command_id = value;
            }
        }

        /// <summary>
        /// Repeated tag 3 of Pair messages, omitted when empty.
        /// </summary>
        [ProtoMember(3, Name="being_updated_data", DataFormat=DataFormat.Default)]
        internal List<Pair> being_updated_data
        {
            get
            {
                return this._being_updated_data;
            }
        }

        [ProtoMember(4, Name="being_deleted_data", DataFormat=DataFormat.Default)]
        internal List<string> being_deleted_data
        {
            get
            {
                return this._being_deleted_data;
            }
        }

        /// <summary>
        /// Repeated tag 5, carried unchanged by this class.
        /// </summary>
        [ProtoMember(5, Name="check_data", DataFormat=DataFormat.Default)]
        internal List<Pair> check_data
        {
            get
            {
                return this._check_data;
            }
        }

        [ProtoMember(6, Name="check_data_not_exist", DataFormat=DataFormat.Default)]
        internal List<string> check_data_not_exist
        {
            get
            {
                return this._check_data_not_exist;
            }
        }

        /// <summary>
        /// Optional tag 7. With DefaultValue 0 and a field that starts at 0, a zero is left off the
        /// wire and read back as 0.
        /// </summary>
        [DefaultValue(0), ProtoMember(7, IsRequired=false, Name="update_server_time", DataFormat=DataFormat.TwosComplement)]
        internal int update_server_time
        {
            get
            {
                return this._update_server_time;
            }
            set
            {
                this._update_server_time = value;
            }
        }

        /// <summary>
        /// Explicit IExtensible implementation; unknown tags survive a read-write round trip.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Room-level reply. Besides the counters and data lists, it has two optional double timestamps
    /// (tags 7 and 8) and update_range at tag 9.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_UpdateRoomCustomData_Response")]
    internal class Room_UpdateRoomCustomData_Response : IExtensible
    {
        private int _command_id;
        private uint _custom_data_number;
        /// <summary>
        /// Both double fields start at 0.0, matching their DefaultValue, so an unset time is not
        /// sent and reads back as 0.0.
        /// </summary>
        private double _round_server_time;
        private double _server_time;
        private int _update_range;
        private readonly List<Pair> _updated_data = new List<Pair>();

        private readonly List<string> _deleted_data = new List<string>();

        private readonly List<Pair> _check_data = new List<Pair>();

        private readonly List<string> _check_data_not_exist = new List<string>();

        private IExtension extensionObject;
        /// <summary>
        /// Required tag 1, always present in the reply.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="command_id", DataFormat=DataFormat.TwosComplement)]
        internal int command_id
        {
            get
            {
                return this._command_id;
            }
            set
            {
                this._command_id = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="custom_data_number", DataFormat=DataFormat.TwosComplement)]
        internal uint custom_data_number
        {
            get
            {
                return this._custom_data_number;
            }
            set
            {
                this._custom_data_number = value;
            }
        }

        /// <summary>
        /// Repeated tag 3, filled by appending on read.
        /// </summary>
        [ProtoMember(3, Name="updated_data", DataFormat=DataFormat.Default)]
        internal List<Pair> updated_data
        {
            get
            {
                return this._updated_data;
            }
        }

        [ProtoMember(4, Name="deleted_data", DataFormat=DataFormat.Default)]
        internal List<string> deleted_data
        {
            get
            {
                return this._deleted_data;
            }
        }

        [ProtoMember(5, Name="check_data", DataFormat=DataFormat.Default)]
        internal List<Pair> check_data
        {
            get
            {
                return this._check_data;
            }
        }

        [ProtoMember(6, Name="check_data_not_exist", DataFormat=DataFormat.Default)]
        internal List<string> check_data_not_exist
        {
            get
            {
                return this._check_data_not_exist;
            }
        }

        /// <summary>
        /// Optional tag 7; 0.0 is treated as absent.
        /// </summary>
        [DefaultValue(0.0), ProtoMember(7, IsRequired=false, Name="round_server_time", DataFormat=DataFormat.TwosComplement)]
        internal double round_server_time
        {
            get
            {
                return this._round_server_time;
            }
            set
            {
                this._round_server_time = value;
            }
        }

        /// <summary>
        /// Optional tag 8, handled the same way as tag 7.
        /// </summary>
        [DefaultValue(0.0), ProtoMember(8, IsRequired=false, Name="server_time", DataFormat=DataFormat.TwosComplement)]
        internal double server_time
        {
            get
            {
                return this._server_time;
            }
            set
            {
                this._server_time = value;
            }
        }

        /// <summary>
        /// Optional tag 9, default 0. This tag number is unique to this message.
        /// </summary>
        [DefaultValue(0), ProtoMember(9, IsRequired=false, Name="update_range", DataFormat=DataFormat.TwosComplement)]
        internal int update_range
        {
            get
            {
                return this._update_range;
            }
            set
            {
                this._update_range = value;
            }
        }

        /// <summary>
        /// Keeps unknown tags across re-serialization.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Room-level broadcast. It names the member in tag 1 and carries the counters, the updated and
    /// deleted data, the two optional times and update_range, with tags running 1 through 8.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_UpdateRoomCustomData_Broadcast")]
    internal class Room_UpdateRoomCustomData_Broadcast : IExtensible
    {
        private ulong _member_player_id;
        private int _command_id;
        private uint _custom_data_number;
        private double _round_server_time;
        private double _server_time;
        private readonly List<Pair> _updated_data = new List<Pair>();

        private readonly List<string> _deleted_data = new List<string>();

        private int _update_range;
        private IExtension extensionObject;
        /// <summary>
        /// Required ulong at tag 1, varint-encoded.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="member_player_id", DataFormat=DataFormat.TwosComplement)]
        internal ulong member_player_id
        {
            get
            {
                return this._member_player_id;
            }
            set
            {
                this._member_player_id = value;
            }
        }

        [ProtoMember(2, IsRequired=true, Name="command_id", DataFormat=DataFormat.TwosComplement)]
        internal int command_id
        {
            get
            {
                return this._command_id;
            }
            set
            {
                this._command_id = value;
            }
        }

        /// <summary>
        /// Required tag 3, always written.
        /// </summary>
        [ProtoMember(3, IsRequired=true, Name="custom_data_number", DataFormat=DataFormat.TwosComplement)]
        internal uint custom_data_number
        {
            get
            {
                return this._custom_data_number;
            }
            set
            {
                this._custom_data_number = value;
            }
        }

        /// <summary>
        /// Repeated tag 4, appended into on read.
        /// </summary>
        [ProtoMember(4, Name="updated_data", DataFormat=DataFormat.Default)]
        internal List<Pair> updated_data
        {
            get
            {
                return this._updated_data;
            }
        }

        /// <summary>
        /// Repeated tag 5 of string keys.
        /// </summary>
        [ProtoMember(5, Name="deleted_data", DataFormat=DataFormat.Default)]
        internal List<string> deleted_data
        {
            get
            {
                return this._deleted_data;
            }
        }

        /// <summary>
        /// Optional tag 6. A value of 0.0 is omitted, and the reader sees 0.0.
        /// </summary>
        [DefaultValue(0.0), ProtoMember(6, IsRequired=false, Name="round_server_time", DataFormat=DataFormat.TwosComplement)]
        internal double round_server_time
        {
            get
            {
                return this._round_server_time;
            }
            set
            {
                this._round_server_time = value;
            }
        }

        /// <summary>
        /// Optional tag 7, with the same omission rule.
        /// </summary>
        [DefaultValue(0.0), ProtoMember(7, IsRequired=false, Name="server_time", DataFormat=DataFormat.TwosComplement)]
        internal double server_time
        {
            get
            {
                return this._server_time;
            }
            set
            {
                this._server_time = value;
            }
        }

        /// <summary>
        /// Optional tag 8, default 0. It follows the two time fields in this message.
        /// </summary>
        [DefaultValue(0), ProtoMember(8, IsRequired=false, Name="update_range", DataFormat=DataFormat.TwosComplement)]
        internal int update_range
        {
            get
            {
                return this._update_range;
            }
            set
            {
                this._update_range = value;
            }
        }

        /// <summary>
        /// Same explicit extension hook as the rest.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Holds a single required integer, number, which is always written even when 0. No limits on
    /// its value are checked here.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_RandomList_Request")]
    internal class Room_RandomList_Request : IExtensible
    {
        private int _number;
        private IExtension extensionObject;
        [ProtoMember(1, IsRequired=true, Name="number", DataFormat=DataFormat.TwosComplement)]
        internal int number
        {
            get
            {
                return this._number;
            }
            set
            {
                this._number = value;
            }
        }

        /// <summary>
        /// Unknown tags are preserved here as in every other message.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Carries a repeated list of integers at tag 1. No IsPacked is set, so each element is written
    /// with its own tag rather than as one packed block.
    /// </summary>
    [Serializable, ProtoContract(Name="Room_RandomList_Broadcast")]
    internal class Room_RandomList_Broadcast : IExtensible
    {
        /// <summary>
        /// Readonly and filled in place; an empty list sends nothing.
        /// </summary>
        private readonly List<int> _items = new List<int>();
        private IExtension extensionObject;
        [ProtoMember(1, Name="items", DataFormat=DataFormat.TwosComplement)]
        internal List<int> items
        {
            get
            {
                return this._items;
            }
        }

        /// <summary>
        /// Lazy extension store for unknown tags.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Matching request. Only standard (tag 1) is required. The other ten fields are optional, each
    /// with a DefaultValue that equals its field initializer, so any field left at its initial
    /// value is not sent.
    /// </summary>
    [Serializable, ProtoContract(Name="Lobby_MatchOpponent_Request")]
    internal class Lobby_MatchOpponent_Request : IExtensible
    {
        private int _standard;
        private int _lobby_id;
        /// <summary>
        /// The -1 initializers match DefaultValue(-1). For example, a range left at -1 is omitted
        /// and read back as -1, while a range of 5 is written and read back as 5. Changing one side
        /// without the other would make omitted values disagree.
        /// </summary>
        private int _range = -1;
        private int _wait_for_match;
        private int _cluster_id;
        private int _rangeUp = -1;
        private int _rangeDown = -1;
        private int _version_id;
        /// <summary>
        /// The second_* fields start at -2, again matching their DefaultValue. This keeps them
        /// distinct from the -1 used by range, rangeUp and rangeDown.
        /// </summary>
        private int _second_range_up = -2;
        private int _second_range_down = -2;
        private int _second_waiting = -2;
        private IExtension extensionObject;
        /// <summary>
        /// Required tag 1, always written.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="standard", DataFormat=DataFormat.TwosComplement)]
        internal int standard
        {
            get
            {
                return this._standard;
            }
            set
            {
                this._standard = value;
            }
        }

        /// <summary>
        /// Optional tag 2. A lobby_id of 0 is not sent.
        /// </summary>
        [DefaultValue(0), ProtoMember(2, IsRequired=false, Name="lobby_id", DataFormat=DataFormat.TwosComplement)]
        internal int lobby_id
        {
            get
            {
                return this._lobby_id;
            }
            set
            {
                this._lobby_id = value;
            }
        }

        /// <summary>
        /// Optional tag 3. Negative numbers other than the default still go on the wire and take
        /// ten bytes as varints, for example -3.
        /// </summary>
        [DefaultValue(-1), ProtoMember(3, IsRequired=false, Name="range", DataFormat=DataFormat.TwosComplement)]
        internal int range
        {
            get
            {
                return this._range;
            }
            set
            {
                this._range = value;
            }
        }

        /// <summary>
        /// Optional tag 4, default 0.
        /// </summary>
        [DefaultValue(0), ProtoMember(4, IsRequired=false, Name="wait_for_match", DataFormat=DataFormat.TwosComplement)]
        internal int wait_for_match
        {
            get
            {
                return this._wait_for_match;
            }
            set
            {
                this._wait_for_match = value;
            }
        }

        /// <summary>
        /// Optional tag 5, default 0, which is omitted.
        /// </summary>
        [DefaultValue(0), ProtoMember(5, IsRequired=false, Name="cluster_id", DataFormat=DataFormat.TwosComplement)]
        internal int cluster_id
        {
            get
            {
                return this._cluster_id;
            }
            set
            {
                this._cluster_id = value;
            }
        }

        /// <summary>
        /// Optional tag 6, default -1, omitted when unchanged.
        /// </summary>
        [DefaultValue(-1), ProtoMember(6, IsRequired=false, Name="rangeUp", DataFormat=DataFormat.TwosComplement)]
        internal int rangeUp
        {
            get
            {
                return this._rangeUp;
            }
            set
            {
                this._rangeUp = value;
            }
        }

        /// <summary>
        /// Optional tag 7, default -1.
        /// </summary>
        [DefaultValue(-1), ProtoMember(7, IsRequired=false, Name="rangeDown", DataFormat=DataFormat.TwosComplement)]
        internal int rangeDown
        {
            get
            {
                return this._rangeDown;
            }
            set
            {
                this._rangeDown = value;
            }
        }

        /// <summary>
        /// Optional tag 8; 0 is not written.
        /// </summary>
        [DefaultValue(0), ProtoMember(8, IsRequired=false, Name="version_id", DataFormat=DataFormat.TwosComplement)]
        internal int version_id
        {
            get
            {
                return this._version_id;
            }
            set
            {
                this._version_id = value;
            }
        }

        /// <summary>
        /// Optional tag 9, default -2.
        /// </summary>
        [DefaultValue(-2), ProtoMember(9, IsRequired=false, Name="second_range_up", DataFormat=DataFormat.TwosComplement)]
        internal int second_range_up
        {
            get
            {
                return this._second_range_up;
            }
            set
            {
                this._second_range_up = value;
            }
        }

        /// <summary>
        /// Optional tag 10, default -2.
        /// </summary>
        [DefaultValue(-2), ProtoMember(10, IsRequired=false, Name="second_range_down", DataFormat=DataFormat.TwosComplement)]
        internal int second_range_down
        {
            get
            {
                return this._second_range_down;
            }
            set
            {
                this._second_range_down = value;
            }
        }

        /// <summary>
        /// Optional tag 11, default -2, which is the last declared tag.
        /// </summary>
        [DefaultValue(-2), ProtoMember(11, IsRequired=false, Name="second_waiting", DataFormat=DataFormat.TwosComplement)]
        internal int second_waiting
        {
            get
            {
                return this._second_waiting;
            }
            set
            {
                this._second_waiting = value;
            }
        }

        /// <summary>
        /// Unknown tags beyond 11 end up in the extension object.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Matching reply. Only is_match_finished is required. The lobby id and name, the room info,
    /// the opponents' mini info and the per-player app info are all optional or repeated.
    /// </summary>
    [Serializable, ProtoContract(Name="Lobby_MatchOpponent_Response")]
    internal class Lobby_MatchOpponent_Response : IExtensible
    {
        private bool _is_match_finished;
        private int _lobby_id;
        /// <summary>
        /// Starts as string.Empty to match DefaultValue(""), so an empty name is not sent and the
        /// reader gets an empty string rather than null.
        /// </summary>
        private string _lobby_name = string.Empty;
        /// <summary>
        /// A nested message that stays null when tag 5 is absent, so code that reads its members
        /// needs a null check first.
        /// </summary>
        private RoomInfo _room_info;
        private readonly List<PlayerMiniInfo> _opponent_mini_info = new List<PlayerMiniInfo>();
        private readonly List<AppPlayerInfo> _app_player_infos = new List<AppPlayerInfo>();
        private IExtension extensionObject;
        /// <summary>
        /// Required bool at tag 1, always written, even when false.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="is_match_finished", DataFormat=DataFormat.Default)]
        internal bool is_match_finished
        {
            get
            {
                return this._is_match_finished;
            }
            set
            {
                this._is_match_finished = value;
            }
        }

        /// <summary>
        /// Repeated tag 2 of nested messages, appended into on read.
        /// </summary>
        [ProtoMember(2, Name="opponent_mini_info", DataFormat=DataFormat.Default)]
        internal List<PlayerMiniInfo> opponent_mini_info
        {
            get
            {
                return this._opponent_mini_info;
            }
        }

        /// <summary>
        /// Optional tag 3, default 0.
        /// </summary>
        [DefaultValue(0), ProtoMember(3, IsRequired=false, Name="lobby_id", DataFormat=DataFormat.TwosComplement)]
        internal int lobby_id
        {
            get
            {
                return this._lobby_id;
            }
            set
            {
                this._lobby_id = value;
            }
        }

        [DefaultValue(""), ProtoMember(4, IsRequired=false, Name="lobby_name", DataFormat=DataFormat.Default)]
        internal string lobby_name
        {
            get
            {
                return this._lobby_name;
            }
            set
            {
                this._lobby_name = value;
            }
        }

        /// <summary>
        /// A null reference writes nothing for tag 5.
        /// </summary>
        [DefaultValue((string) null), ProtoMember(5, IsRequired=false, Name="room_info", DataFormat=DataFormat.Default)]
        internal RoomInfo room_info
        {
            get
            {
                return this._room_info;
            }
            set
            {
                this._room_info = value;
            }
        }

        /// <summary>
        /// Repeated tag 6, omitted when empty.
        /// </summary>
        [ProtoMember(6, Name="app_player_infos", DataFormat=DataFormat.Default)]
        internal List<AppPlayerInfo> app_player_infos
        {
            get
            {
                return this._app_player_infos;
            }
        }

        /// <summary>
        /// Keeps unknown tags for round trips.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Broadcast with an optional nested opponent entry at tag 1 and an optional leave_player_id at
    /// tag 3. Tag 2 is not declared, so if it appears on the wire it goes to the extension object.
    /// </summary>
    [Serializable, ProtoContract(Name="Lobby_MatchOpponent_Broadcast")]
    internal class Lobby_MatchOpponent_Broadcast : IExtensible
    {
        private PlayerMiniInfo _opponent_mini_info;
        private ulong _leave_player_id;
        private IExtension extensionObject;
        /// <summary>
        /// Stays null when absent; a null entry writes nothing.
        /// </summary>
        [ProtoMember(1, IsRequired=false, Name="opponent_mini_info", DataFormat=DataFormat.Default), DefaultValue((string) null)]
        internal PlayerMiniInfo opponent_mini_info
        {
            get
            {
                return this._opponent_mini_info;
            }
            set
            {
                this._opponent_mini_info = value;
            }
        }

        /// <summary>
        /// A leave_player_id of 0 is not written, and a reader that finds no tag 3 keeps 0.
        /// </summary>
        [DefaultValue(0f), ProtoMember(3, IsRequired=false, Name="leave_player_id", DataFormat=DataFormat.TwosComplement)]
        internal ulong leave_player_id
        {
            get
            {
                return this._leave_player_id;
            }
            set
            {
                this._leave_player_id = value;
            }
        }

        /// <summary>
        /// Stores undeclared tags, including tag 2 if it is received.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Broadcast that carries a required room_info at tag 1 and a repeated app_player_infos list at
    /// tag 2.
    /// </summary>
    [Serializable, ProtoContract(Name="Lobby_MatchOpponentFinished_Broadcast")]
    internal class Lobby_MatchOpponentFinished_Broadcast : IExtensible
    {
        private RoomInfo _room_info;
        private readonly List<AppPlayerInfo> _app_player_infos = new List<AppPlayerInfo>();
        private IExtension extensionObject;
        /// <summary>
        /// Marked required, so serialization always writes this nested message.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="room_info", DataFormat=DataFormat.Default)]
        internal RoomInfo room_info
        {
            get
            {
                return this._room_info;
            }
            set
            {
                this._room_info = value;
            }
        }

        /// <summary>
        /// Repeated tag 2, filled in place.
        /// </summary>
        [ProtoMember(2, Name="app_player_infos", DataFormat=DataFormat.Default)]
        internal List<AppPlayerInfo> app_player_infos
        {
            get
            {
                return this._app_player_infos;
            }
        }

        /// <summary>
        /// Extension store, the same as for the other messages.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }

    /// <summary>
    /// Names one player by a required ulong id at tag 1 and carries no other data.
    /// </summary>
    [Serializable, ProtoContract(Name="Connection_OtherConnectionJitter_Broadcast")]
    internal class Connection_OtherConnectionJitter_Broadcast : IExtensible
    {
        private ulong _player_id;
        private IExtension extensionObject;
        /// <summary>
        /// Always written, even when 0, as a varint of up to ten bytes.
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="player_id", DataFormat=DataFormat.TwosComplement)]
        internal ulong player_id
        {
            get
            {
                return this._player_id;
            }
            set
            {
                this._player_id = value;
            }
        }

        /// <summary>
        /// Explicit IExtensible hook that preserves unknown tags.
        /// </summary>
        IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
