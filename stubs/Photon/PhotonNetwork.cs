// Stand-in for Photon PUN 1's PhotonNetwork and its room, player and setting types (global namespace,
// as PUN 1). A plain stand-in, not the maker's code: the game's server is not rebuilt, so there is one
// local client and no remote peers. Connecting succeeds at once; a created room holds the local player,
// who is its master client; PUN's callbacks (OnConnectedToMaster, OnJoinedRoom, OnLeftRoom, ...) are
// queued and sent as messages at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, none }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class ServerSettings
{
	public string AppID = "";
	public CloudRegionCode PreferredRegion = CloudRegionCode.none;
}

public class TypedLobby
{
	public string Name = "";
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
	public byte MaxPlayers;
}

public class PhotonPlayer
{
	public readonly int ID;
	public readonly bool isLocal;
	string nick = "";

	internal PhotonPlayer(int id, bool local) { ID = id; isLocal = local; }

	public string NickName { get => nick; set => nick = value ?? ""; }
	public string name { get => NickName; set => NickName = value; }
	public Hashtable CustomProperties { get; internal set; } = new Hashtable();
	public bool IsMasterClient => PhotonNetwork.masterClient == this;
	public bool isMasterClient => IsMasterClient;

	/// <summary>Merges the properties in: a null value removes the key.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet) => PhotonNetwork.Merge(CustomProperties, propertiesToSet);

	public override string ToString() => "#" + ID.ToString("00", CultureInfo.InvariantCulture) + " '" + NickName + "'";
}

public class Room
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

	internal Room(string name, RoomOptions options)
	{
		this.name = name;
		CustomProperties = Extensions.StringKeysOnly(options?.CustomRoomProperties);
		MaxPlayers = options?.MaxPlayers ?? 0;
	}

	public string name { get; }
	public Hashtable CustomProperties { get; }
	/// <summary>0 means no limit.</summary>
	public int MaxPlayers { get; }
	public int PlayerCount => players.Count;

	/// <summary>Merges the properties in: a null value removes the key.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet) => PhotonNetwork.Merge(CustomProperties, propertiesToSet);

	/// <summary>Host side (tests): a remote player already in the room, with these properties; it sends nothing.</summary>
	public PhotonPlayer AddRemotePlayer(Hashtable props)
	{
		var p = new PhotonPlayer(players.Max(x => x.ID) + 1, false) { CustomProperties = Extensions.StringKeysOnly(props) };
		players.Add(p);
		return p;
	}

	public override string ToString() => "Room: '" + name + "' " + PlayerCount + "/" + (MaxPlayers > 0 ? MaxPlayers.ToString() : "any") + " players.";
}

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	/// <summary>When not null, callbacks go only to these objects.</summary>
	public static HashSet<GameObject> SendMonoMessageTargets;
	/// <summary>On reaching the master server the client enters the default lobby.</summary>
	public static bool autoJoinLobby = true;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	public static ConnectionState connectionState { get; private set; } = ConnectionState.Disconnected;
	public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;
	public static bool connected => connectionState == ConnectionState.Connected;
	public static Room room { get; private set; }
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(1, true);
	public static string playerName { get => player.NickName; set => player.NickName = value; }
	internal static PhotonPlayer masterClient => room != null ? room.players.FirstOrDefault() : null;
	public static bool isMasterClient => room != null && masterClient == player;
	public static PhotonPlayer[] playerList => room != null ? room.players.ToArray() : new PhotonPlayer[0];
	public static PhotonPlayer[] otherPlayers => room != null ? room.players.Where(p => p != player).ToArray() : new PhotonPlayer[0];
	/// <summary>The network time: follows the game's clock here.</summary>
	public static double time => Time.time;

	static readonly List<(string method, object arg)> queue = new List<(string, object)>();
	static int lastViewNumber;

	static PhotonNetwork()
	{
		Engine.FrameStart += DeliverCallbacks;
		Engine.OnReset += () =>
		{
			PhotonServerSettings = new ServerSettings();
			SendMonoMessageTargets = null;
			autoJoinLobby = true;
			sendRate = 20; sendRateOnSerialize = 10;
			connectionState = ConnectionState.Disconnected;
			connectionStateDetailed = ClientState.PeerCreated;
			room = null;
			player = new PhotonPlayer(1, true);
			queue.Clear();
			lastViewNumber = 0;
		};
	}

	// ---------------- connection ----------------
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionState != ConnectionState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while Disconnected; now: " + connectionState);
			return false;
		}
		connectionState = ConnectionState.Connected;
		ArriveAtMaster();
		return true;
	}

	/// <summary>On the master server (after connecting or leaving a room); in the lobby too when autoJoinLobby.</summary>
	static void ArriveAtMaster()
	{
		connectionStateDetailed = autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
		Queue("OnConnectedToMaster");
		if (autoJoinLobby) Queue("OnJoinedLobby");
	}

	public static void Disconnect()
	{
		if (connectionState == ConnectionState.Disconnected) return;
		room = null;
		connectionState = ConnectionState.Disconnected;
		connectionStateDetailed = ClientState.Disconnected;
		Queue("OnDisconnectedFromPhoton");
	}

	// ---------------- rooms ----------------
	static bool CanEnterRoom(string what)
	{
		if (!connected) { Debug.LogError(what + " failed. Client is not connected; state: " + connectionStateDetailed); return false; }
		if (room != null) { Debug.LogError(what + " failed. Client is already in room '" + room.name + "'."); return false; }
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		room = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions);
		room.players.Add(player);
		connectionStateDetailed = ClientState.Joined;
		Queue("OnCreatedRoom");
		Queue("OnJoinedRoom");
		return true;
	}

	/// <summary>A room exists only while this lone client is in it, so there is never another one to join.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		Queue("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game '" + roomName + "' does not exist" });
		return false;
	}

	public static bool LeaveRoom()
	{
		if (room == null) { Debug.LogWarning("LeaveRoom() failed: not in a room."); return false; }
		room = null;
		Queue("OnLeftRoom");
		ArriveAtMaster();
		return true;
	}

	internal static void Merge(Hashtable target, Hashtable source)
	{
		if (source == null) return;
		foreach (KeyValuePair<object, object> kv in Extensions.StringKeysOnly(source))
		{
			if (kv.Value == null) target.Remove(kv.Key);
			else target[kv.Key] = kv.Value;
		}
	}

	// ---------------- instantiation ----------------
	internal static int NewViewID(PhotonPlayer owner) => owner.ID * 1000 + ++lastViewNumber;

	/// <summary>Instantiates the Resources prefab with PhotonViews owned by the local player, then sends it OnPhotonInstantiate.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
	{
		if (room == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room; state: " + connectionStateDetailed); return null; }
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }

		// The prefab's own views get their ids before the copy wakes, so Awake sees them; restored after.
		PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		var saved = prefabViews.Select(v => (v.viewID, v.ownerId, v.instantiationData)).ToArray();
		foreach (PhotonView v in prefabViews) { v.viewID = NewViewID(player); v.ownerId = player.ID; v.instantiationData = data; }
		GameObject go;
		try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
		finally
		{
			for (int i = 0; i < prefabViews.Length; i++)
				(prefabViews[i].viewID, prefabViews[i].ownerId, prefabViews[i].instantiationData) = saved[i];
		}

		PhotonView view = go.GetComponent<PhotonView>();
		if (view == null)
		{
			view = go.AddComponent<PhotonView>();
			view.viewID = NewViewID(player);
			view.ownerId = player.ID;
			view.instantiationData = data;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player, time, view), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// ---------------- callbacks ----------------
	static void Queue(string method, object arg = null) => queue.Add((method, arg));

	/// <summary>Sends the queued callbacks to every active object in the scene, or only to SendMonoMessageTargets.</summary>
	static void DeliverCallbacks()
	{
		if (queue.Count == 0) return;
		var batch = queue.ToArray();
		queue.Clear();
		foreach (var (method, arg) in batch)
		{
			GameObject[] targets = SendMonoMessageTargets != null
				? SendMonoMessageTargets.ToArray()
				: Engine.AllSceneObjects().Where(g => g.activeInHierarchy && g.GetComponent<UnityEngine.MonoBehaviour>() != null).ToArray();
			foreach (GameObject g in targets)
				if (g != null) g.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
