// Stands in for Photon PUN Classic: PhotonView (a networked object: its id, owner, RPCs and
// OnPhotonSerializeView) and Photon.MonoBehaviour (a MonoBehaviour that knows its photonView).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    // Set by PhotonNetwork.Instantiate on every client alike. 0 marks a scene view: both clients
    // build the same scene, so it is addressed by its place in the hierarchy and the master owns it.
    internal int viewID;
    internal int ownerId;

    public bool isMine
    {
        get
        {
            if (PhotonNetwork.offlineMode) return true;
            return viewID == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;
        }
    }

    // Runs the [PunRPC] method on this object's components on every client in the room.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, parameters ?? new object[0]);
    }

    internal string Path
    {
        get
        {
            string path = gameObject.name;
            for (Transform t = transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
            return path;
        }
    }

    internal void ExecuteRpc(string methodName, object[] args, PhotonMessageInfo info)
    {
        bool found = false;
        foreach (MonoBehaviour behaviour in Behaviours())
        {
            MethodInfo method = PhotonNetwork.FindMethod(behaviour.GetType(), methodName, typeof(PunRPC));
            if (method == null) continue;
            found = true;
            ParameterInfo[] parameters = method.GetParameters();
            object[] call = args;
            if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
            {
                call = new object[args.Length + 1];
                args.CopyTo(call, 0);
                call[args.Length] = info;
            }
            else if (parameters.Length != args.Length)
            {
                Debug.LogError("RPC " + methodName + " on " + name + " takes " + parameters.Length + " parameters, got " + args.Length + ".");
                continue;
            }
            PhotonNetwork.Call(behaviour, method, call);
        }
        if (!found) Debug.LogError("No [PunRPC] method " + methodName + " on " + name + ".");
    }

    // Calls OnPhotonSerializeView on each component that has it; false when none does.
    internal bool Serialize(PhotonStream stream, PhotonMessageInfo info)
    {
        bool found = false;
        foreach (MonoBehaviour behaviour in Behaviours())
        {
            MethodInfo method = PhotonNetwork.FindMethod(behaviour.GetType(), "OnPhotonSerializeView", null);
            if (method == null || method.GetParameters().Length != 2) continue;
            found = true;
            PhotonNetwork.Call(behaviour, method, new object[] { stream, info });
        }
        return found;
    }

    private List<MonoBehaviour> Behaviours()
    {
        List<MonoBehaviour> found = new List<MonoBehaviour>();
        foreach (Component component in gameObject.components.ToArray())
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !(behaviour is PhotonView)) found.Add(behaviour);
        }
        return found;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView _cachedView;

        public PhotonView photonView
        {
            get
            {
                if (_cachedView == null) _cachedView = GetComponent<PhotonView>();
                return _cachedView;
            }
        }
    }
}
