// Stand-in for Photon PUN 2 (Photon.Pun, Photon.Realtime): not Photon, but an in-process game server that
// every world of the engine stand-in joins as one client. Rooms, callbacks, views, RPCs with buffering,
// network instantiate and destroy, observed streams, ownership and scene sync; only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName;
        public int ActorNumber;
        public string UserId;
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool PublishUserId;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class Room
    {
        public string Name { get; internal set; }
        internal RoomOptions options;
        internal readonly List<Pun.Client> clients = new List<Pun.Client>();
        internal readonly List<Pun.Event> buffer = new List<Pun.Event>();
        internal Pun.Client master;
        internal int actors;
    }
}

namespace Photon.Pun
{
    /// <summary>One world's connection to the server.</summary>
    class Client
    {
        public World world;
        public Player LocalPlayer = new Player();
        public bool connected, syncScene, replay;
        public Room room;
        public readonly List<object> targets = new List<object>();
    }

    /// <summary>A buffered room event: a network instantiation or an RPC.</summary>
    class Event
    {
        public int view;
        public string prefab, method;
        public Vector3 position;
        public Quaternion rotation;
        public Player owner;
        public object[] args;
    }

    public enum RpcTarget { All, Others, AllBuffered }

    [AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

    public struct PhotonMessageInfo { }

    public class PhotonStream
    {
        readonly List<object> data;
        int read;
        internal PhotonStream(bool writing, List<object> data) { IsWriting = writing; this.data = data; }
        public bool IsWriting { get; }
        public bool IsReading => !IsWriting;
        public void SendNext(object value) => data.Add(value);
        public object ReceiveNext() => data[read++];
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunOwnershipCallbacks
    {
        void OnOwnershipRequest(PhotonView targetView, Player requestingPlayer);
        void OnOwnershipTransfered(PhotonView targetView, Player previousOwner);
        void OnOwnershipTransferFailed(PhotonView targetView, Player senderOfFailedRequest);
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnLeftRoom() { }
    }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>Scene views are numbered below 1000 by the host; instantiated ones above by the server.</summary>
        public int ViewID;
        public Player Owner;

        public bool IsRoomView => ViewID < 1000;

        public bool IsMine
        {
            get
            {
                var c = PhotonNetwork.ClientOf(gameObject.world);
                if (c.room == null) return true;
                return Owner == null ? c.room.master == c : Owner == c.LocalPlayer;
            }
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            PhotonNetwork.Rpc(this, methodName, target, parameters);

        public void RequestOwnership()
        {
            var me = PhotonNetwork.ClientOf(gameObject.world);
            var room = me.room;
            if (room == null) return;
            var owner = room.clients.FirstOrDefault(c => c.LocalPlayer == Owner) ?? room.master;
            var requester = me.LocalPlayer;
            PhotonNetwork.Each(owner, ViewID, v =>
            {
                foreach (var t in owner.targets.OfType<IPunOwnershipCallbacks>().ToList()) t.OnOwnershipRequest(v, requester);
            });
        }

        public void TransferOwnership(Player newOwner)
        {
            var room = PhotonNetwork.ClientOf(gameObject.world).room;
            if (room == null) { Owner = newOwner; return; }
            foreach (var c in room.clients.ToList())
                PhotonNetwork.Each(c, ViewID, v =>
                {
                    var previous = v.Owner;
                    v.Owner = newOwner;
                    foreach (var t in c.targets.OfType<IPunOwnershipCallbacks>().ToList()) t.OnOwnershipTransfered(v, previous);
                });
        }

        /// <summary>Calls the [PunRPC] methods of that name on this view's object.</summary>
        internal void Invoke(string methodName, object[] args)
        {
            bool found = false;
            foreach (var b in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                var m = Message.Find(b.GetType(), methodName);
                if (m == null || !m.IsDefined(typeof(PunRPC))) continue;
                found = true;
                Message.Invoke(m, b, args);
            }
            if (!found) Debug.LogError($"PhotonView with ID {ViewID} has no method \"{methodName}\" marked with the [PunRPC] attribute");
        }
    }

    public static class PhotonNetwork
    {
        static readonly Dictionary<World, Client> clients = new Dictionary<World, Client>();
        static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        static int viewIds = 1000, userIds;

        internal static Client ClientOf(World w)
        {
            if (!clients.TryGetValue(w, out var c)) clients[w] = c = new Client { world = w };
            return c;
        }

        static Client Me => ClientOf(World.Current);

        public static Player LocalPlayer => Me.LocalPlayer;
        public static string NickName { get => Me.LocalPlayer.NickName; set => Me.LocalPlayer.NickName = value; }
        public static bool IsConnected => Me.connected;
        public static bool AutomaticallySyncScene { get => Me.syncScene; set => Me.syncScene = value; }
        public static Room CurrentRoom => Me.room;
        public static Player[] PlayerList => Me.room?.clients.Select(c => c.LocalPlayer).ToArray() ?? new Player[0];

        public static void AddCallbackTarget(object target) => Me.targets.Add(target);
        public static void RemoveCallbackTarget(object target) => Me.targets.Remove(target);

        /// <summary>Calls a callback on the enabled MonoBehaviourPunCallbacks of that client's world.</summary>
        static void Callback(Client c, Action<MonoBehaviourPunCallbacks> call) => c.world.Do(() =>
        {
            foreach (var b in UnityEngine.Object.FindObjectsByType<MonoBehaviourPunCallbacks>(FindObjectsSortMode.None))
                if (b.isActiveAndEnabled)
                    try { call(b); } catch (Exception e) { Console.Error.WriteLine(e); }
        });

        public static void ConnectUsingSettings()
        {
            var c = Me;
            c.connected = true;
            // Each connect takes the next user-N from one counter shared by all worlds. Photon
            // assigns its own unique ID when none is set.
            c.LocalPlayer.UserId = $"user-{++userIds}";
            Callback(c, b => b.OnConnectedToMaster());
        }

        /// <summary>
        /// The lobby argument is ignored, and no room list is ever sent. Photon joins the given
        /// lobby and sends room list updates there.
        /// </summary>
        public static void JoinLobby(TypedLobby lobby) => Callback(Me, b => b.OnJoinedLobby());

        public static void CreateRoom(string roomName, RoomOptions options)
        {
            // A taken name, or no connection, makes this return with no callback. For a taken
            // name, PUN calls OnCreateRoomFailed. OnCreatedRoom is never called here.
            if (!Me.connected || rooms.ContainsKey(roomName)) return;
            var room = rooms[roomName] = new Room { Name = roomName, options = options };
            Enter(Me, room);
        }

        public static void JoinRoom(string roomName)
        {
            var c = Me;
            if (!c.connected) return;
            if (!rooms.TryGetValue(roomName, out var room)) Callback(c, b => b.OnJoinRoomFailed(32758, "Game does not exist"));
            else if (room.clients.Count >= room.options.MaxPlayers) Callback(c, b => b.OnJoinRoomFailed(32765, "Game full"));
            else Enter(c, room);
        }

        static void Enter(Client c, Room room)
        {
            c.room = room;
            c.LocalPlayer.ActorNumber = ++room.actors;
            room.master ??= c;
            room.clients.Add(c);
            c.replay = room.buffer.Count > 0;
            Callback(c, b => b.OnJoinedRoom());
            foreach (var o in room.clients.Where(o => o != c).ToList()) Callback(o, b => b.OnPlayerEnteredRoom(c.LocalPlayer));
        }

        public static void Disconnect()
        {
            var c = Me;
            var room = c.room;
            c.connected = false;
            if (room == null) return;
            room.clients.Remove(c);
            c.room = null;
            if (room.master == c) room.master = room.clients.FirstOrDefault();
            if (room.clients.Count == 0) rooms.Remove(room.Name);
            foreach (var o in room.clients.ToList()) Callback(o, b => b.OnPlayerLeftRoom(c.LocalPlayer));
            Callback(c, b => b.OnLeftRoom());
        }

        /// <summary>Loads scene n here; the master's call also loads it in every room world that syncs scenes.</summary>
        public static void LoadLevel(int levelNumber)
        {
            var c = Me;
            SceneManager.LoadScene(levelNumber);
            if (c.room?.master != c) return;
            foreach (var o in c.room.clients.Where(o => o != c && o.syncScene)) o.world.Do(() => SceneManager.LoadScene(levelNumber));
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            var c = Me;
            var e = new Event { view = ++viewIds, prefab = prefabName, position = position, rotation = rotation, owner = c.LocalPlayer };
            // Outside a room the prefab is spawned locally, whereas PUN logs an error and returns
            // null unless in offline mode.
            if (c.room == null) return Spawn(c, e);
            c.room.buffer.Add(e);
            GameObject mine = null;
            foreach (var o in c.room.clients.ToList())
            {
                var g = Spawn(o, e);
                if (o == c) mine = g;
            }
            return mine;
        }

        static GameObject Spawn(Client c, Event e)
        {
            GameObject g = null;
            c.world.Do(() =>
            {
                g = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(e.prefab), e.position, e.rotation);
                var v = g.GetComponent<PhotonView>();
                v.ViewID = e.view;
                v.Owner = e.owner;
            });
            return g;
        }

        public static void Destroy(GameObject target)
        {
            var c = Me;
            var id = target.GetComponent<PhotonView>().ViewID;
            if (c.room == null) { UnityEngine.Object.Destroy(target); return; }
            c.room.buffer.RemoveAll(e => e.view == id);
            foreach (var o in c.room.clients.ToList()) Each(o, id, v => UnityEngine.Object.Destroy(v.gameObject));
        }

        static IEnumerable<PhotonView> Views(World w) => w.Objects.SelectMany(o => o.components.OfType<PhotonView>());

        /// <summary>Runs an action on the view with that ID in the client's world, with that world current.</summary>
        internal static void Each(Client c, int viewId, Action<PhotonView> action)
        {
            var view = Views(c.world).FirstOrDefault(v => v.ViewID == viewId);
            if (view) c.world.Do(() => action(view));
        }

        internal static void Rpc(PhotonView view, string method, RpcTarget target, object[] args)
        {
            var c = ClientOf(view.gameObject.world);
            if (c.room == null) { view.Invoke(method, args); return; }
            var unsent = args.FirstOrDefault(a => a is UnityEngine.Object);
            if (unsent != null) throw new ArgumentException($"RPC {method}: a {unsent.GetType().Name} can't be sent to other clients");
            if (target == RpcTarget.AllBuffered) c.room.buffer.Add(new Event { view = view.ViewID, method = method, args = args });
            foreach (var o in c.room.clients.ToList())
                if (target != RpcTarget.Others || o != c) Deliver(o, view.ViewID, method, args);
        }

        static void Deliver(Client c, int viewId, string method, object[] args) => Each(c, viewId, v => v.Invoke(method, args));

        /// <summary>After a scene load, a client that has just joined receives the room's buffered events.</summary>
        internal static void SceneLoaded(World w)
        {
            var c = ClientOf(w);
            if (!c.replay || c.room == null) return;
            c.replay = false;
            foreach (var e in c.room.buffer.ToList())
                if (e.prefab != null) Spawn(c, e); else Deliver(c, e.view, e.method, e.args);
        }

        /// <summary>After each frame: the observed components of every view that is mine write, the copies elsewhere read.</summary>
        internal static void Serialize()
        {
            foreach (var room in rooms.Values.ToList())
                foreach (var writer in room.clients.ToList())
                    foreach (var view in Views(writer.world).ToList())
                    {
                        if (!view.isActiveAndEnabled || !view.IsMine) continue;
                        var observed = view.gameObject.components.OfType<IPunObservable>().ToList();
                        // Runs after every frame, where PUN serializes at
                        // PhotonNetwork.SerializationRate, 10 times a second by default. Copies
                        // are paired by their position among the object's IPunObservable
                        // components, not by the view's observed component list.
                        for (int i = 0; i < observed.Count; i++)
                        {
                            var data = new List<object>();
                            writer.world.Do(() => observed[i].OnPhotonSerializeView(new PhotonStream(true, data), default));
                            foreach (var reader in room.clients.Where(r => r != writer).ToList())
                                Each(reader, view.ViewID, v =>
                                {
                                    var copy = v.gameObject.components.OfType<IPunObservable>().ElementAtOrDefault(i);
                                    copy?.OnPhotonSerializeView(new PhotonStream(false, data), default);
                                });
                        }
                    }
        }
    }
}
