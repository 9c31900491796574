using System;


/// <summary>
/// Simple log-level definition for filtering Debug.Log calls by importance.
/// </summary>
/// <remarks>
/// This affects "en masse" logging.
/// The logging in PhotonNetwork may log errors as warnings or debug logs for example.
/// This enum can be used to define which log calls are executed and which are skipped.
/// </remarks>
public enum PhotonLogLevel { ErrorsOnly, Informational, Full }


/// <summary>
/// Used to connect: Which server to connect to (Master, Game, Name).
/// </summary>
public enum ServerConnection { MasterServer, GameServer, NameServer }

/// <summary>
/// Basic states of a connection.
/// </summary>
public enum ConnectionState
{
    /// <summary>
    /// Disconnected is 0, so it is the value of an unset field.
    /// </summary>
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>
/// Defines the ways the PhotonNetwork class can trigger the authentication of users.
/// </summary>
public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}


/// <summary>
/// Available serialization methods for Rigidbody Component.
/// </summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}

/// <summary>
/// Available serialization methods for Transform Component.
/// </summary>
public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

/// <summary>
/// Flags: values combine bitwise, so GameAndActor = 1 | 2 = 3. Test membership with &amp; rather
/// than ==.
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0,
    Game = 1,
    Actor = 2,
    GameAndActor = Game | Actor
}

/// <summary>
/// Defines how ownership of a PhotonView is handled.
/// </summary>
/// <remarks>
/// Fixed: The ownership cannot be taken away.
///
/// Takeover: Any player can become the owner of the PhotonView.
///
/// Request: Similar to Takeover but the current owner has to confirm the transfer.
/// </remarks>
public enum OwnershipOption
{
    /// <summary>
    /// Fixed is 0 and therefore the default.
    /// </summary>
    Fixed,
    Takeover,
    Request,
}

/// <summary>
/// Lets you choose which type of synchronization should be used for a PhotonView.
/// </summary>
/// <remarks>
/// With any option but Off, you must assign ObservedComponents in the Editor or runtime.
/// This list of Components will be observed and updates might be sent.
/// </remarks>
public enum ViewSynchronization
{
    /// <summary>
    /// Does not send any updates or state but allows RPCs.
    /// </summary>
    Off,

    /// <summary>Sends updates with reliable delivery: Each state is confirmed but might take a round trip.</summary>
    /// <remarks>
    /// Warning: This option can cause a slower data flow than Unreliable. Each message counts, so use it with moderation to avoid clogging up the datastream.
    /// </remarks>
    ReliableDeltaCompressed,

    /// <summary>Sends updates but no regular acknowledgements.</summary>
    Unreliable,

    /// <summary>Sends updates unreliably, only while the state changes.</summary>
    UnreliableOnChange,
}


/// <summary>
/// Settings for encryption levels. Encryption is optional and can get added on a per-message or per-datagram basis.
/// </summary>
public enum EncryptionMode
{
    /// <summary>
    /// Payload for messages is encrypted. This mode is a good start for encryption and has very low overhead.
    /// </summary>
    PayloadEncryption,

    /// <summary>
    /// Encrypts each datagram. This encrypts the header and payload of a datagram, so it's obscured with more overhead.
    /// </summary>
    DatagramEncryption = 10
}



/// <summary>
/// These are keys, not values. The byte[] under Mode holds an EncryptionMode value: 0 for payload
/// or 10 for datagram encryption.
/// </summary>
public static class EncryptionDataParameters
{
	/// <summary>Key at which the server sends a byte[] with the encryption mode that should be used.</summary>
	/// <remarks>Byte value of EncryptionMode enum.</remarks>
    public const byte Mode = 0;
	/// <summary>Key at which the server sends another byte[] with the secret.</summary>
    public const byte Secret1 = 1;
	/// <summary>Key at which the server optionally sends another byte[] with another secret.</summary>
    public const byte Secret2 = 2; //optional
}


/// <summary>
/// Types of joins a client uses to either: create, join or rejoin a room.
/// </summary>
internal enum JoinType
{
    /// <summary>
    /// internal, so only visible inside this assembly.
    /// </summary>
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}

/// <summary>
/// Defines how a room is joined: directly, created if missing or rejoined.
/// </summary>
public enum JoinMode : byte
{
    /// <summary>
    /// Explicit byte values keep the numbers fixed whatever the order of the entries.
    /// </summary>
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3
}


/// <summary>
/// Options for JoinRandomRoom matchmaking filtering to find games.
/// </summary>
public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2
}

/// <summary>
/// Types of lobbies, which define how rooms are listed and matched.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>
    /// The values skip 1, so casting an arbitrary byte may give an undefined member.
    /// </summary>
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

/// <summary>
/// Groups of players an event or RPC can be sent to.
/// </summary>
public enum ReceiverGroup : byte
{
    /// <summary>
    /// Others is 0, the default when no group is set.
    /// </summary>
    Others = 0,
    All = 1,
    MasterClient = 2
}
