// Stand-in for the PUN client: one player talking to the relay in stubs/PhotonServer over loopback TCP.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public enum ClientState { PeerCreated, ConnectingToMasterserver, Disconnected, JoinedLobby, Joining, Joined }

public enum PhotonTargets { AllBuffered }

public class PunRPC : Attribute { }

public struct PhotonMessageInfo { }

public class RoomInfo
{
    public string Name { get; internal set; }
}

public class PhotonStream
{
    public bool isWriting;
    internal List<object> values = new List<object>();
    int _next;
    public void SendNext(object value) => values.Add(value);
    public object ReceiveNext() => values[_next++];
}

public static class PhotonNetwork
{
    public static ClientState connectionStateDetailed { get; private set; }
    public static bool isMasterClient { get; private set; }
    internal static int player;
    static int _nextViewId;
    static RoomInfo[] _rooms = new RoomInfo[0];
    static StreamWriter _out;
    static ConcurrentQueue<object[]> _in = new ConcurrentQueue<object[]>();

    /// <summary>
    /// Host and port come from PHOTON_SERVER here; PUN's ConnectUsingSettings takes its server and
    /// app settings from the PhotonServerSettings asset.
    /// </summary>
    public static void ConnectUsingSettings(string gameVersion)
    {
        string[] server = (Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "localhost:5055").Split(':');
        if (GameObject.Find("PhotonHandler") == null)
            Object.DontDestroyOnLoad(new GameObject("PhotonHandler").AddComponent<PhotonHandler>());
        connectionStateDetailed = ClientState.ConnectingToMasterserver;
        isMasterClient = false;
        player = 0;
        var received = _in = new ConcurrentQueue<object[]>();
        TcpClient client;
        try { client = new TcpClient(server[0], int.Parse(server[1])); }
        catch (SocketException e)
        {
            Debug.Log("Photon: " + e.Message);
            connectionStateDetailed = ClientState.Disconnected;
            return;
        }
        _out = new StreamWriter(client.GetStream()) { AutoFlush = true };
        var reader = new StreamReader(client.GetStream());
        new Thread(() =>
        {
            try { for (string line; (line = reader.ReadLine()) != null;) received.Enqueue(line.Split('\t').Select(Decode).ToArray()); }
            catch (IOException) { }
        }) { IsBackground = true }.Start();
        Send("hello", gameVersion);
    }

    public static RoomInfo[] GetRoomList() => _rooms;

    public static void CreateRoom(string roomName) => Join("create", roomName);

    public static void JoinRoom(string roomName) => Join("join", roomName);

    static void Join(string how, string roomName)
    {
        connectionStateDetailed = ClientState.Joining;
        Send(how, roomName);
    }

    /// <summary>
    /// The group argument is ignored here; in PUN it selects an interest group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        int firstViewId = _nextViewId;
        GameObject instance = Spawn(player, firstViewId, prefabName, position, rotation);
        Send("buf", "inst", player, firstViewId, prefabName, position, rotation);
        return instance;
    }

    // Every PhotonView of the new object gets its id and owner before Awake runs.
    static GameObject Spawn(int owner, int viewId, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject instance = Engine.Build(Engine.prefabs[prefabName], position, rotation);
        foreach (PhotonView view in Views(instance.transform))
        {
            view.viewID = viewId++;
            view.owner = owner;
        }
        if (owner == player) _nextViewId = viewId;
        Engine.Wake();
        return instance;
    }

    // Removes the object here and on the others, and its spawn and buffered calls from the room.
    public static void Destroy(GameObject target)
    {
        // Any client may destroy any networked object here, whereas PUN refuses with an error when
        // the caller is neither the owner nor the master client.
        Send(new object[] { "all", "destroy" }.Concat(Views(target.transform).Select(view => (object)view.viewID)).ToArray());
        Object.Destroy(target);
    }

    static IEnumerable<PhotonView> Views(Transform t) =>
        t.gameObject.GetComponents<PhotonView>().Concat(t.Cast<Transform>().SelectMany(Views));

    internal static void Send(params object[] parts)
    {
        try { _out?.WriteLine(string.Join("\t", parts.Select(Encode))); }
        catch (IOException e) { Debug.Log("Photon: " + e.Message); }
    }

    internal static void Call(PhotonView view, string methodName, object[] parameters)
    {
        foreach (MonoBehaviour behaviour in view?.gameObject.GetComponents<MonoBehaviour>() ?? new MonoBehaviour[0])
            if (behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.IsDefined(typeof(PunRPC)) == true)
                Engine.Send(behaviour, methodName, parameters);
    }

    static void Serialize(PhotonView view, PhotonStream stream)
    {
        foreach (MonoBehaviour behaviour in view?.gameObject.GetComponents<MonoBehaviour>() ?? new MonoBehaviour[0])
            Engine.Send(behaviour, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }

    // Runs each frame on the main thread: handles what the relay sent, then sends the owned views.
    internal static void Dispatch()
    {
        while (_in.TryDequeue(out object[] m))
            switch ((string)m[0])
            {
                case "id": player = (int)m[1]; _nextViewId = player * 1000 + 1; break;
                case "lobby": connectionStateDetailed = ClientState.JoinedLobby; Engine.Broadcast("OnJoinedLobby"); break;
                case "rooms": _rooms = m.Skip(1).Select(name => new RoomInfo { Name = (string)name }).ToArray(); break;
                case "master": isMasterClient = true; break;
                case "joined":
                    connectionStateDetailed = ClientState.Joined;
                    isMasterClient = (bool)m[1];
                    Engine.Broadcast("OnJoinedRoom");
                    break;
                case "createFail": connectionStateDetailed = ClientState.JoinedLobby; Engine.Broadcast("OnPhotonCreateRoomFail"); break;
                case "joinFail": connectionStateDetailed = ClientState.JoinedLobby; Engine.Broadcast("OnPhotonJoinRoomFailed"); break;
                case "inst": Spawn((int)m[1], (int)m[2], (string)m[3], (Vector3)m[4], (Quaternion)m[5]); break;
                case "rpc": Call(PhotonView.Find((int)m[1]), (string)m[2], m.Skip(3).ToArray()); break;
                case "destroy": if (PhotonView.Find((int)m[1]) is PhotonView view) Object.Destroy(view.gameObject); break;
                case "sync": Serialize(PhotonView.Find((int)m[1]), new PhotonStream { values = m.Skip(2).ToList() }); break;
            }
        if (connectionStateDetailed != ClientState.Joined) return;
        // Owned views are serialized and sent every frame here; PUN sends them at its
        // serialization rate, ten times a second by default.
        foreach (PhotonView view in Engine.Live<PhotonView>().Where(v => v.isMine))
        {
            var stream = new PhotonStream { isWriting = true };
            Serialize(view, stream);
            if (stream.values.Count > 0) Send(new object[] { "all", "sync", view.viewID }.Concat(stream.values).ToArray());
        }
    }

    static string Encode(object value) => value switch
    {
        int i => "i" + i,
        float f => "f" + f.ToString("R", CultureInfo.InvariantCulture),
        bool b => "b" + b,
        Vector3 v => "v" + Floats(v.x, v.y, v.z),
        Quaternion q => "q" + Floats(q.x, q.y, q.z, q.w),
        _ => "s" + value,
    };

    static string Floats(params float[] values) => string.Join(",", values.Select(f => f.ToString("R", CultureInfo.InvariantCulture)));

    static object Decode(string token)
    {
        string text = token.Substring(1);
        Func<int, float> f = i => float.Parse(text.Split(',')[i], CultureInfo.InvariantCulture);
        return token[0] switch
        {
            'i' => int.Parse(text),
            'f' => f(0),
            'b' => text == "True",
            'v' => new Vector3(f(0), f(1), f(2)),
            'q' => new Quaternion(f(0), f(1), f(2), f(3)),
            _ => text,
        };
    }
}

public class PhotonHandler : MonoBehaviour
{
    void Update() => PhotonNetwork.Dispatch();
}

public class PhotonView : MonoBehaviour
{
    public int viewID;
    /// <summary>
    /// In PUN, scene views are controlled by the master client, so isMine is true there for the
    /// master; here it is false for everyone.
    /// </summary>
    internal int owner;

    // Views that PhotonNetwork.Instantiate did not make belong to nobody.
    public bool isMine => owner != 0 && owner == PhotonNetwork.player;

    public static PhotonView Find(int viewID) => Engine.Live<PhotonView>().FirstOrDefault(view => view.viewID == viewID);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.Call(this, methodName, parameters);
        PhotonNetwork.Send(new object[] { "buf", "rpc", viewID, methodName }.Concat(parameters).ToArray());
    }
}
