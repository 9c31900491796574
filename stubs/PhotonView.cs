// Stands in for PUN 1's PhotonView: its viewID, PhotonView.Find, and RPC, which runs the [PunRPC]
// method on this client (the only one there is) for the targets that include it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();
	int id;

	public int viewID
	{
		get { return id; }
		set
		{
			id = value;
			if (value != 0) views[value] = this;
		}
	}

	public static PhotonView Find(int viewID)
	{
		PhotonView view;
		if (views.TryGetValue(viewID, out view) && view && view.viewID == viewID) return view;
		foreach (PhotonView live in FindObjectsOfType<PhotonView>())
			if (live.viewID == viewID) return live;
		return null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.Log("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		// No other client exists, so Others reaches nobody; this client is always the master.
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
		object[] args = parameters ?? new object[0];
		bool named = false, ran = false;
		foreach (UnityEngine.MonoBehaviour behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in RpcMethods(behaviour.GetType()))
			{
				if (method.Name != methodName) continue;
				named = true;
				if (!ArgsFit(method.GetParameters(), args)) continue;
				method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
				ran = true;
				break;
			}
		}
		if (!ran)
			Debug.Log("PhotonView with ID " + viewID + " has no method \"" + methodName + "\"" + (named ? " that takes " +
				args.Length + " argument(s): " + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.GetType().Name))
				: " marked with the [PunRPC] property!"));
	}

	static MethodInfo[] RpcMethods(Type type)
	{
		MethodInfo[] found;
		if (rpcMethods.TryGetValue(type, out found)) return found;
		List<MethodInfo> list = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo method in t.GetMethods(Declared))
				if (method.IsDefined(typeof(PunRPC), false)) list.Add(method);
		found = list.ToArray();
		rpcMethods[type] = found;
		return found;
	}

	// The arguments are passed as they are: a method fits when each one is of its parameter's type.
	internal static bool ArgsFit(ParameterInfo[] parameters, object[] args)
	{
		if (parameters.Length != args.Length) return false;
		for (int i = 0; i < parameters.Length; i++)
		{
			Type type = parameters[i].ParameterType;
			if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}

	internal static void ForgetViews()
	{
		views.Clear();
	}
}
