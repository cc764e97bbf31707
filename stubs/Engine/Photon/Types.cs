// Stand-in for the Photon client's types (ExitGames.Client.Photon, Photon.Realtime, Photon.Pun):
// the data types, options and callback interfaces the game uses.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Indexing a key that is missing throws KeyNotFoundException here, as Dictionary does;
    /// Photon's Hashtable returns null instead.
    /// </summary>
    public class Hashtable : Dictionary<object, object> { }

    public class EventData
    {
        public byte Code;
        public object CustomData;
    }

    public struct SendOptions
    {
        public bool Reliability;
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
    }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string NickName { get; internal set; }
        public string UserId { get; internal set; }
        public bool IsMasterClient => Photon.Pun.PhotonNetwork.CurrentRoom?.MasterClientId == ActorNumber;
        public override string ToString() => "#" + ActorNumber + " '" + NickName + "'";
    }

    public class Room
    {
        internal readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        bool visible = true;
        public string Name { get; internal set; }
        public int MasterClientId { get; internal set; }
        public int PlayerCount => players.Count;
        public int MaxPlayers { get; internal set; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsVisible
        {
            get => visible;
            set { visible = value; Photon.Pun.PhotonNetwork.client?.Send("visible", value); }
        }
        /// <summary>
        /// Stores every key under its ToString() text and always returns true. Photon's returns
        /// false when the operation can't be sent, for example without a connection.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            var changes = new Dictionary<string, object>();
            foreach (var kv in propertiesToSet) { changes[kv.Key.ToString()] = kv.Value; CustomProperties[kv.Key.ToString()] = kv.Value; }
            Photon.Pun.PhotonNetwork.client?.Send("props", (object)changes);
            return true;
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public int PlayerTtl;
    }

    public class TypedLobby { }
    public class TypedLobbyInfo : TypedLobby { }

    /// <summary>Where the client connects: the relay's host and port.</summary>
    [Serializable]
    public class AppSettings
    {
        public string Server = "127.0.0.1";
        public int Port = 5055;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public enum DisconnectCause { None, ExceptionOnConnect, Exception, ServerTimeout, ClientTimeout, DisconnectByServerLogic, DisconnectByClientLogic }

    public enum ReceiverGroup : byte { Others = 0, All = 1 }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();
    }

    public interface IConnectionCallbacks
    {
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    /// <summary>
    /// Photon's interface also declares OnCreateRoomFailed and OnFriendListUpdate. Neither exists
    /// here, so neither is ever called.
    /// </summary>
    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}

namespace Photon.Pun
{
    using ExitGames.Client.Photon;
    using Photon.Realtime;
    using UnityEngine;

    public enum RpcTarget { All, Others }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    /// <summary>
    /// This stream is empty. PUN's has IsWriting, SendNext and ReceiveNext, so
    /// OnPhotonSerializeView can neither write nor read through this stub.
    /// </summary>
    public class PhotonStream { }

    public struct PhotonMessageInfo { }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView view;
        public PhotonView photonView => view != null ? view : (view = GetComponent<PhotonView>());
    }

    /// <summary>Gets every Photon callback once enabled, as PUN's class does.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, ILobbyCallbacks
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnJoinedLobby() { }
    }
}
