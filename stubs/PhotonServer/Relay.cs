// Stand-in for the Photon cloud: a relay on loopback TCP with a lobby, rooms, buffered events and passing on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class Relay
{
    class Player
    {
        public StreamWriter writer;
        public string version;
        public Room room;
    }

    class Room
    {
        public string key, name;
        public readonly List<Player> players = new List<Player>();
        public readonly List<string> buffer = new List<string>();
    }

    readonly List<Player> _players = new List<Player>();
    readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
    int _lastId;
    public readonly int port;

    public static void Main(string[] args)
    {
        var relay = new Relay(args.Length > 0 ? int.Parse(args[0]) : 5055);
        Console.WriteLine("Photon relay on port " + relay.port);
        Thread.Sleep(Timeout.Infinite);
    }

    public Relay(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    private void serve(TcpClient client)
    {
        var player = new Player { writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
        var reader = new StreamReader(client.GetStream());
        try { for (string line; (line = reader.ReadLine()) != null;) lock (_players) handle(player, line); }
        catch (IOException) { }
        lock (_players) leave(player);
    }

    // Lines are tab-separated values, each behind a one-letter type tag ('s' for a string).
    private void handle(Player player, string line)
    {
        string[] parts = line.Split('\t');
        string command = parts[0].Substring(1), argument = parts.Length > 1 ? parts[1].Substring(1) : "";
        string key = player.version + "/" + argument;
        switch (command)
        {
            case "hello":
                player.version = argument;
                _players.Add(player);
                // The player id is given on connecting here, while in Photon an actor number comes
                // only on entering a room.
                tell(player, "sid\ti" + ++_lastId, "slobby", roomList(argument));
                break;
            case "create":
                if (_rooms.ContainsKey(key)) tell(player, "screateFail");
                else enter(player, _rooms[key] = new Room { key = key, name = argument });
                break;
            case "join":
                if (_rooms.TryGetValue(key, out Room room)) enter(player, room);
                else tell(player, "sjoinFail");
                break;
            case "buf":
            case "all":
                if (player.room == null) break;
                string payload = string.Join("\t", parts.Skip(1));
                if (command == "buf") player.room.buffer.Add(payload);
                // A network destroy drops the spawn and the calls buffered for its views.
                if (parts[1] == "sdestroy") player.room.buffer.RemoveAll(e => parts.Skip(2).Contains(e.Split('\t')[e.StartsWith("sinst") ? 2 : 1]));
                foreach (Player other in player.room.players.Where(p => p != player)) tell(other, payload);
                break;
        }
    }

    private void enter(Player player, Room room)
    {
        room.players.Add(player);
        player.room = room;
        tell(player, "sjoined\tb" + (room.players.Count == 1));
        tell(player, room.buffer.ToArray());
        pushRooms(player.version);
    }

    /// <summary>
    /// A leaving player's buffered spawns and calls stay in the room buffer, so later joiners still
    /// receive them; Photon by default removes them when their sender leaves.
    /// </summary>
    private void leave(Player player)
    {
        _players.Remove(player);
        Room room = player.room;
        if (room == null) return;
        bool wasMaster = room.players[0] == player;
        room.players.Remove(player);
        if (room.players.Count == 0) _rooms.Remove(room.key);
        else if (wasMaster) tell(room.players[0], "smaster");
        pushRooms(player.version);
    }

    private void pushRooms(string version)
    {
        foreach (Player inLobby in _players.Where(p => p.room == null && p.version == version)) tell(inLobby, roomList(version));
    }

    private string roomList(string version) =>
        string.Join("\t", _rooms.Values.Where(r => r.key.StartsWith(version + "/")).Select(r => "s" + r.name).Prepend("srooms"));

    private static void tell(Player player, params string[] lines)
    {
        try { foreach (string line in lines) player.writer.WriteLine(line); }
        catch (IOException) { }
    }
}
