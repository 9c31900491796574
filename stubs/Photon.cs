// Stands in for Photon PUN 1 (classic): Photon.MonoBehaviour, the PunRPC attribute, PhotonTargets,
// CloudRegionCode, PhotonPlayer, Room, RoomOptions, TypedLobby, PhotonStream and PhotonMessageInfo,
// with the members the game's scripts use. PhotonView.cs and PhotonNetwork.cs hold the rest.
using System;
using System.Collections.Generic;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView pvCache;

		public PhotonView photonView
		{
			get
			{
				if (pvCache == null) pvCache = GetComponent<PhotonView>();
				return pvCache;
			}
		}
	}
}

public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12, none = 4 }

public class PhotonPlayer
{
	internal PhotonPlayer(int id)
	{
		ID = id;
	}

	// The actor number in the room; -1 while the local player is in no room.
	public int ID { get; internal set; }
}

public class RoomOptions
{
	public bool IsVisible { get; set; } = true;
	public byte MaxPlayers;
}

public class TypedLobby
{
}

public class Room
{
	internal readonly string name;
	internal readonly int maxPlayers;
	internal readonly bool offline;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int lastActorNumber;

	internal Room(string roomName, RoomOptions options, bool offlineRoom)
	{
		name = roomName;
		maxPlayers = options == null ? 0 : options.MaxPlayers;
		offline = offlineRoom;
		IsOpen = true;
	}

	public bool IsOpen { get; set; }

	public int PlayerCount { get { return players.Count; } }
}

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int currentItem;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }

	public void SendNext(object obj)
	{
		if (!write)
		{
			UnityEngine.Debug.Log("Error: you cannot write/send to this stream as it's a reading stream");
			return;
		}
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write)
		{
			UnityEngine.Debug.Log("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return data[currentItem++];
	}
}

public struct PhotonMessageInfo
{
}
