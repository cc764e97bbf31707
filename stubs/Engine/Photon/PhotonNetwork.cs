// Stand-in for PUN's PhotonNetwork and PhotonView: a client of the relay in stubs/Server.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        internal int ownerActor;
        public Photon.Realtime.Player Owner => PhotonNetwork.PlayerOf(ownerActor == 0 ? PhotonNetwork.CurrentRoom?.MasterClientId ?? 0 : ownerActor);
        public bool IsMine => ownerActor == 0 ? PhotonNetwork.IsMasterClient : PhotonNetwork.LocalPlayer?.ActorNumber == ownerActor;
        public void RPC(string methodName, RpcTarget target, params object[] parameters) => PhotonNetwork.SendRpc(this, methodName, target, parameters);
    }

    public static partial class PhotonNetwork
    {
        internal static RelayClient client;
        static readonly List<object> targets = new List<object>();

        public static string NickName { get; set; } = "";
        public static AuthenticationValues AuthValues { get; set; }
        public static bool IsConnected => client != null && client.connected;
        public static bool IsConnectedAndReady => IsConnected && !client.busy;
        public static bool InRoom => CurrentRoom != null;
        public static Room CurrentRoom => client?.room;
        public static Photon.Realtime.Player LocalPlayer => client?.local;
        public static bool IsMasterClient => InRoom && CurrentRoom.MasterClientId == LocalPlayer?.ActorNumber;
        public static int CountOfPlayers => client?.countOfPlayers ?? 0;
        public static int GetPing() => client?.ping ?? 0;

        /// <summary>Prefabs that Instantiate makes by name, as PUN finds them in Resources.</summary>
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        internal static Photon.Realtime.Player PlayerOf(int actor) => client?.PlayerOf(actor);

        public static void AddCallbackTarget(object target) { if (!targets.Contains(target)) targets.Add(target); }
        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        internal static void Callback<T>(Action<T> call)
        {
            foreach (var t in targets.ToArray())
                if (t is T typed && (!(t is UnityEngine.Object o) || o != null))
                {
                    try { call(typed); }
                    catch (Exception e) { Debug.LogError("Photon callback: " + e); }
                }
        }

        static AppSettings lastSettings;
        /// <summary>
        /// Without settings this stub reuses the last ones given, or defaults, where PUN reads
        /// PhotonServerSettings.
        /// </summary>
        public static bool ConnectUsingSettings() => ConnectUsingSettings(lastSettings ?? new AppSettings());
        public static bool ConnectUsingSettings(AppSettings settings)
        {
            lastSettings = settings;
            // A live connection is closed and replaced, where PUN warns and returns false unless
            // disconnected.
            client?.Close();
            client = new RelayClient(settings.Server, settings.Port, NickName, AuthValues?.UserId ?? NickName);
            return true;
        }

        public static void Disconnect() => client?.Close();

        public static bool JoinRandomRoom() => Op("joinRandom", null);
        public static bool JoinRoom(string roomName) => Op("join", new Dictionary<string, object> { ["name"] = roomName });
        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null) =>
            Op("create", new Dictionary<string, object> { ["name"] = roomName, ["max"] = roomOptions?.MaxPlayers ?? 0, ["ttl"] = roomOptions?.PlayerTtl ?? 0 });
        public static bool LeaveRoom(bool becomeInactive = true) => InRoom && Op("leave", new Dictionary<string, object> { ["inactive"] = becomeInactive });

        static bool Op(string op, Dictionary<string, object> data)
        {
            if (!IsConnected) return false;
            client.Send(op, data);
            return true;
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            // Only Receivers is used; sendOptions and the other raise options are ignored, unlike
            // PUN.
            client.Send("event", new Dictionary<string, object> { ["code"] = (int)eventCode, ["data"] = Wire.Encode(eventContent), ["to"] = (int)(raiseEventOptions ?? RaiseEventOptions.Default).Receivers });
            return true;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            if (!InRoom) { Debug.LogError("PhotonNetwork.Instantiate needs a room"); return null; }
            int viewId = client.NextViewId();
            // rotation and group are ignored and the object spawns unrotated, unlike PUN.
            client.Send("instantiate", new Dictionary<string, object> { ["prefab"] = prefabName, ["view"] = viewId, ["x"] = position.x, ["y"] = position.y, ["z"] = position.z });
            return client.Spawn(prefabName, viewId, LocalPlayer.ActorNumber, position);
        }

        internal static void SendRpc(PhotonView view, string method, RpcTarget target, object[] args)
        {
            if (!InRoom) return;
            // Unlike PUN, the target is not sent along; only All also invokes the method locally.
            if (target == RpcTarget.All) client.Invoke(view, method, args);
            client.Send("rpc", new Dictionary<string, object> { ["view"] = view.ViewID, ["method"] = method, ["args"] = Wire.Encode(args) });
        }
    }
}
