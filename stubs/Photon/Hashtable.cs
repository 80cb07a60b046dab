// Stand-in for ExitGames' Photon Hashtable (ExitGames.Client.Photon.Hashtable), as the game uses it for
// room and player custom properties. A plain stand-in, not the maker's code: a Dictionary whose indexer
// answers null for a missing key.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }

		/// <summary>Null for a missing key; setting adds or overwrites.</summary>
		public new object this[object key]
		{
			get => key != null && TryGetValue(key, out object v) ? v : null;
			set => base[key] = value;
		}

		public override string ToString() => this.ToStringFull();
	}
}

/// <summary>Photon's extension helpers that the game calls.</summary>
public static class Extensions
{
	public static PhotonView GetPhotonView(this UnityEngine.GameObject go) => go != null ? go.GetComponent<PhotonView>() : null;

	/// <summary>Every entry with its key and value types, e.g. {(String)xp=(String)120, (String)kills=(Int32)2}.</summary>
	public static string ToStringFull(this IDictionary dict)
	{
		if (dict == null) return "null";
		var parts = new List<string>();
		foreach (DictionaryEntry e in dict)
			parts.Add(Typed(e.Key) + "=" + Typed(e.Value));
		return "{" + string.Join(", ", parts) + "}";
	}

	static string Typed(object o) => o == null ? "null" : "(" + o.GetType().Name + ")" + System.Convert.ToString(o, CultureInfo.InvariantCulture);

	/// <summary>Custom properties only take string keys: the others are dropped, as Photon does.</summary>
	internal static ExitGames.Client.Photon.Hashtable StringKeysOnly(IDictionary source)
	{
		var h = new ExitGames.Client.Photon.Hashtable();
		if (source != null) foreach (DictionaryEntry e in source) if (e.Key is string) h[e.Key] = e.Value;
		return h;
	}
}
