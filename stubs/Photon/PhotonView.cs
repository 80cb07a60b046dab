// Stand-in for Photon PUN 1's PhotonView, Photon.MonoBehaviour, PhotonMessageInfo, PhotonStream and the
// PunRPC attribute. A plain stand-in, not the maker's code: with one local client and no remote peers,
// an RPC runs at once on this client's [PunRPC] method when the target includes this client, and
// reaches no one otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	/// <summary>PhotonNetwork.time when it was sent.</summary>
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
	{
		this.sender = sender;
		this.timestamp = timestamp;
		photonView = view;
	}

	public override string ToString() =>
		"[PhotonMessageInfo: sender " + (sender != null ? sender.ToString() : "null") + ", timestamp " +
		timestamp.ToString("0.000", CultureInfo.InvariantCulture) + ", view " + (photonView != null ? photonView.viewID.ToString() : "none") + "]";
}

/// <summary>The values one view sends (writing) or receives (reading), in order.</summary>
public class PhotonStream
{
	readonly List<object> data;
	readonly bool writing;
	int readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		writing = write;
		data = incomingData != null ? new List<object>(incomingData) : new List<object>();
	}

	public bool isWriting => writing;
	public int Count => data.Count;

	public void SendNext(object obj)
	{
		if (!writing) { Debug.LogError("PhotonStream.SendNext: the stream is reading, not writing."); return; }
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (writing) { Debug.LogError("PhotonStream.ReceiveNext: the stream is writing, not reading."); return null; }
		if (readIndex >= data.Count) { Debug.LogError("PhotonStream.ReceiveNext: no more values (" + data.Count + " sent)."); return null; }
		return data[readIndex++];
	}

	public object[] ToArray() => data.ToArray();
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	int id;
	/// <summary>The owner's player ID; 0 for a view placed in the scene.</summary>
	public int ownerId;
	public object[] instantiationData;

	/// <summary>Scene views keep the id set in the inspector; instantiated views get ownerID * 1000 + n.</summary>
	public int viewID { get => id; set => id = value; }
	internal bool isSceneView => ownerId == 0;

	/// <summary>A scene view belongs to the master client, so to the local player while in a room.</summary>
	public PhotonPlayer owner
	{
		get
		{
			if (isSceneView) return PhotonNetwork.masterClient;
			return ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null;
		}
	}

	public bool isMine => isSceneView ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;

	/// <summary>Runs the [PunRPC] method on this object's scripts at once when the target includes this client.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		parameters = parameters ?? new object[0];
		if (!PhotonNetwork.connected)
		{
			Debug.LogError("Cannot send RPC \"" + methodName + "\" when not connected.");
			return;
		}
		if (PhotonNetwork.room == null)
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
		bool reachesMe = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer ||
			target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		if (!reachesMe) return;

		var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo[] candidates = RpcMethods(mb.GetType(), methodName);
			if (candidates.Length == 0) continue;
			found = true;
			object[] args = null;
			MethodInfo method = candidates.FirstOrDefault(m => (args = ArgsFor(m, parameters, info)) != null);
			if (method == null)
			{
				Debug.LogError("PhotonView with ID " + viewID + " has no RPC method \"" + methodName + "\" on " + mb.GetType().Name +
					" that takes (" + string.Join(", ", parameters.Select(p => p == null ? "null" : p.GetType().Name)) + ").");
				continue;
			}
			object result;
			try { result = method.Invoke(mb, args); }
			catch (TargetInvocationException e) { Engine.ReportException(e.InnerException, mb, methodName); continue; }
			if (result is IEnumerator routine) mb.StartCoroutine(routine);
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute.");
	}

	static readonly Dictionary<(Type, string), MethodInfo[]> rpcCache = new Dictionary<(Type, string), MethodInfo[]>();

	static MethodInfo[] RpcMethods(Type type, string name)
	{
		if (rpcCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
		var list = new List<MethodInfo>();
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			list.AddRange(t.GetMethods(flags).Where(m => m.Name == name && m.IsDefined(typeof(PunRPC), true)));
		return rpcCache[(type, name)] = list.ToArray();
	}

	/// <summary>The call's arguments when the method takes exactly these (plus, optionally, a PhotonMessageInfo); else null.</summary>
	static object[] ArgsFor(MethodInfo m, object[] parameters, PhotonMessageInfo info)
	{
		ParameterInfo[] ps = m.GetParameters();
		bool withInfo = ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		if (ps.Length != parameters.Length && !withInfo) return null;
		for (int i = 0; i < parameters.Length; i++)
			if (!Accepts(ps[i].ParameterType, parameters[i])) return null;
		return withInfo ? parameters.Concat(new object[] { info }).ToArray() : parameters;
	}

	static bool Accepts(Type type, object arg)
	{
		Type underlying = Nullable.GetUnderlyingType(type);
		if (arg == null) return !type.IsValueType || underlying != null;
		return type.IsInstanceOfType(arg) || (underlying != null && underlying.IsInstanceOfType(arg));
	}
}

namespace Photon
{
	/// <summary>A MonoBehaviour that can reach the PhotonView on its object.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}
}
