// Stands in for PUN 1's PhotonNetwork, talking to an in-process stand-in of the Photon server
// instead of the Photon cloud: one local client, nothing outside the process is contacted.
// Callbacks (OnConnectedToMaster, OnCreatedRoom, OnJoinedRoom, ...) go to every active
// MonoBehaviour by name, as PUN's SendMonoMessage does, and at once: offline, PUN sends them at
// once too, and the game's handlers need nothing later. Only what the stand-in server sends on its
// own (a remote player joining or leaving) waits while isMessageQueueRunning is false, as PUN's
// incoming messages do, and is handled at the start of a frame once the queue runs again.
// StandIn.PhotonServer at the end is the stand-in-only side for tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class PhotonNetwork
{
	const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static bool isOfflineMode;
	static bool serverConnected;
	static Room currentRoom;
	static CloudRegionCode preferredRegion = CloudRegionCode.none;
	static CloudRegionCode connectedRegion = CloudRegionCode.none;
	static int quickResends;
	static int maxResends = 5;
	static int lastViewId = 1000;
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1);
	static readonly Dictionary<string, Room> serverRooms = new Dictionary<string, Room>();
	static readonly List<Action> incoming = new List<Action>();

	public static int sendRate { get; set; } = 20;
	public static int sendRateOnSerialize { get; set; } = 10;
	public static bool isMessageQueueRunning { get; set; } = true;
	public static TypedLobby lobby { get; set; } = new TypedLobby();

	public static int QuickResends
	{
		get { return quickResends; }
		set { quickResends = Math.Clamp(value, 0, 3); }
	}

	public static int MaxResendsBeforeDisconnect
	{
		get { return maxResends; }
		set { maxResends = Math.Clamp(value, 3, 10); }
	}

	// Offline mode counts as connected, as in PUN.
	public static bool connected { get { return isOfflineMode || serverConnected; } }

	public static bool offlineMode
	{
		get { return isOfflineMode; }
		set
		{
			if (value == isOfflineMode) return;
			if (value && serverConnected)
			{
				Debug.Log("Can't start OFFLINE mode while connected!");
				return;
			}
			isOfflineMode = value;
			currentRoom = null;
			localPlayer.ID = -1;
			if (value) SendMonoMessage("OnConnectedToMaster");
		}
	}

	public static Room room { get { return currentRoom; } }

	public static bool inRoom { get { return currentRoom != null; } }

	// The local player is the only real client, so it is master offline and in every room.
	public static bool isMasterClient { get { return isOfflineMode || currentRoom != null; } }

	public static PhotonPlayer player { get { return localPlayer; } }

	public static PhotonPlayer[] playerList
	{
		get { return currentRoom != null ? currentRoom.players.ToArray() : new PhotonPlayer[] { localPlayer }; }
	}

	public static CloudRegionCode CloudRegion { get { return serverConnected ? connectedRegion : CloudRegionCode.none; } }

	public static bool OverrideBestCloudServer(CloudRegionCode region)
	{
		preferredRegion = region;
		return true;
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (serverConnected)
		{
			Debug.Log("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
			return false;
		}
		if (isOfflineMode) offlineMode = false;
		serverConnected = true;
		connectedRegion = preferredRegion == CloudRegionCode.none ? CloudRegionCode.eu : preferredRegion;
		SendMonoMessage("OnConnectedToMaster");
		return true;
	}

	// The stand-in server answers at once; its round trip takes no time.
	public static int GetPing()
	{
		return 0;
	}

	public static bool CreateRoom(string roomName)
	{
		if (isOfflineMode) return EnterOfflineRoom("CreateRoom", roomName, null);
		if (!ReadyForRoom("CreateRoom")) return false;
		if (roomName == null) roomName = Guid.NewGuid().ToString();
		if (serverRooms.ContainsKey(roomName))
		{
			SendMonoMessage("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
			return true;
		}
		Room created = new Room(roomName, null, false);
		serverRooms[roomName] = created;
		EnterRoom(created, true);
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (isOfflineMode) return EnterOfflineRoom("JoinOrCreateRoom", roomName, roomOptions);
		if (!ReadyForRoom("JoinOrCreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.Log("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		Room existing;
		if (!serverRooms.TryGetValue(roomName, out existing))
		{
			Room created = new Room(roomName, roomOptions, false);
			serverRooms[roomName] = created;
			EnterRoom(created, true);
		}
		else if (!existing.IsOpen)
			SendMonoMessage("OnPhotonJoinRoomFailed", (object)new object[] { (short)32764, "Game closed" });
		else if (existing.maxPlayers > 0 && existing.PlayerCount >= existing.maxPlayers)
			SendMonoMessage("OnPhotonJoinRoomFailed", (object)new object[] { (short)32765, "Game full" });
		else
			EnterRoom(existing, false);
		return true;
	}

	public static void Disconnect()
	{
		if (isOfflineMode)
		{
			isOfflineMode = false;
			LeaveRoom();
			SendMonoMessage("OnDisconnectedFromPhoton");
			return;
		}
		if (serverConnected) LoseConnection();
	}

	static void LoseConnection()
	{
		LeaveRoom();
		serverConnected = false;
		connectedRegion = CloudRegionCode.none;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!connected || !inRoom)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		if (prefab.GetComponent<PhotonView>() == null)
		{
			Debug.Log("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		GameObject copy = UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in copy.GetComponentsInChildren<PhotonView>())
			view.viewID = ++lastViewId;
		return copy;
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null)
		{
			Debug.Log("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
			return;
		}
		UnityEngine.Object.Destroy(targetView.gameObject);
	}

	static bool ReadyForRoom(string operation)
	{
		if (serverConnected && currentRoom == null) return true;
		Debug.Log(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static bool EnterOfflineRoom(string operation, string roomName, RoomOptions roomOptions)
	{
		if (currentRoom != null)
		{
			Debug.Log(operation + " failed. In offline mode you still have to leave a room to enter another.");
			return false;
		}
		EnterRoom(new Room(roomName, roomOptions, true), true);
		return true;
	}

	static void EnterRoom(Room target, bool created)
	{
		localPlayer.ID = ++target.lastActorNumber;
		target.players.Add(localPlayer);
		currentRoom = target;
		if (created) SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
	}

	static void LeaveRoom()
	{
		if (currentRoom != null)
		{
			currentRoom.players.Remove(localPlayer);
			if (!currentRoom.offline && currentRoom.PlayerCount == 0) serverRooms.Remove(currentRoom.name);
		}
		currentRoom = null;
		localPlayer.ID = -1;
		DropIncoming();
	}

	// PUN's SendMonoMessage: the method of that name on every active MonoBehaviour, public or
	// private, given the argument when it takes one, or called without when it takes none.
	static void SendMonoMessage(string methodName, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (!behaviour) continue;
			MethodInfo method = MessageMethod(behaviour.GetType(), methodName, args);
			if (method != null)
				method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
		}
	}

	static MethodInfo MessageMethod(Type type, string methodName, object[] args)
	{
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			MethodInfo withoutArgs = null;
			foreach (MethodInfo method in t.GetMethods(Declared))
			{
				if (method.Name != methodName) continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 0) withoutArgs = method;
				else if (PhotonView.ArgsFit(parameters, args)) return method;
			}
			if (withoutArgs != null) return withoutArgs;
		}
		return null;
	}

	// What the server sends on its own is handled at once while the message queue runs, else kept
	// for the first frame start at which it runs again.
	static void Receive(Action message)
	{
		if (isMessageQueueRunning && incoming.Count == 0)
		{
			message();
			return;
		}
		incoming.Add(message);
		if (incoming.Count == 1) StandIn.Engine.BeforeUpdate += DispatchIncoming;
	}

	static void DispatchIncoming()
	{
		while (isMessageQueueRunning && incoming.Count > 0)
		{
			Action next = incoming[0];
			incoming.RemoveAt(0);
			next();
		}
		if (incoming.Count == 0) StandIn.Engine.BeforeUpdate -= DispatchIncoming;
	}

	static void DropIncoming()
	{
		incoming.Clear();
		StandIn.Engine.BeforeUpdate -= DispatchIncoming;
	}

	internal static PhotonPlayer AddRemotePlayer()
	{
		Room target = currentRoom;
		if (target == null || target.offline)
			throw new InvalidOperationException("Photon stand-in: a remote player can only join an online room (ConnectUsingSettings, then JoinOrCreateRoom).");
		if (!target.IsOpen || (target.maxPlayers > 0 && target.PlayerCount >= target.maxPlayers))
			throw new InvalidOperationException("Photon stand-in: the room is closed or full, so the server lets nobody in.");
		PhotonPlayer joining = new PhotonPlayer(++target.lastActorNumber);
		Receive(() =>
		{
			if (currentRoom != target) return;
			target.players.Add(joining);
			SendMonoMessage("OnPhotonPlayerConnected", joining);
		});
		return joining;
	}

	internal static void RemoveRemotePlayer(PhotonPlayer leaving)
	{
		Room target = currentRoom;
		if (target == null || leaving == null || leaving == localPlayer)
			throw new InvalidOperationException("Photon stand-in: only a remote player in the current room can leave it.");
		Receive(() =>
		{
			if (currentRoom != target || !target.players.Remove(leaving)) return;
			SendMonoMessage("OnPhotonPlayerDisconnected", leaving);
		});
	}

	internal static PhotonPlayer LastRemotePlayer()
	{
		PhotonPlayer last = currentRoom == null ? null : currentRoom.players.FindLast(p => p != localPlayer);
		if (last == null) throw new InvalidOperationException("Photon stand-in: no remote player is in the current room.");
		return last;
	}

	internal static bool Drop()
	{
		if (!serverConnected) return false;
		Receive(() => { if (serverConnected) LoseConnection(); });
		return true;
	}

	internal static void Reset()
	{
		DropIncoming();
		isOfflineMode = false;
		serverConnected = false;
		currentRoom = null;
		serverRooms.Clear();
		localPlayer.ID = -1;
		preferredRegion = CloudRegionCode.none;
		connectedRegion = CloudRegionCode.none;
		sendRate = 20;
		sendRateOnSerialize = 10;
		quickResends = 0;
		maxResends = 5;
		isMessageQueueRunning = true;
		lobby = new TypedLobby();
		lastViewId = 1000;
		PhotonView.ForgetViews();
	}
}

namespace StandIn
{
	// Stand-in only, for tests: the other side of the in-process Photon server.
	public static class PhotonServer
	{
		// A remote player joins the current online room; OnPhotonPlayerConnected follows.
		public static PhotonPlayer AddRemotePlayer()
		{
			return PhotonNetwork.AddRemotePlayer();
		}

		// That remote player leaves the room; OnPhotonPlayerDisconnected follows.
		public static void RemoveRemotePlayer(PhotonPlayer player)
		{
			PhotonNetwork.RemoveRemotePlayer(player);
		}

		// The remote player who joined last leaves the room.
		public static void RemoveRemotePlayer()
		{
			PhotonNetwork.RemoveRemotePlayer(PhotonNetwork.LastRemotePlayer());
		}

		// The connection to the server is lost, as on a network loss: the room is gone and
		// OnDisconnectedFromPhoton follows. False when there is no connection to lose.
		public static bool Drop()
		{
			return PhotonNetwork.Drop();
		}

		// PhotonNetwork back to its start state: disconnected, not offline, in no room, no rooms on
		// the server, default settings, view ids counted from 1001 again. Sends no callbacks.
		public static void Reset()
		{
			PhotonNetwork.Reset();
		}
	}
}
