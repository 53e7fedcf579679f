// Stand-in master server and game server, for trying the game's online parts on this machine.
// Not the real servers: they only serve what a file given at start holds.
//   Servers master FILE   listens on 127.0.0.1:5001; answers each GetServers with the servers of
//                         FILE (ip;name;players;maxPlayers;map;gameType, '|' between servers)
//   Servers game FILE     listens on 127.0.0.1:5000; sends the client the packets of FILE, one a
//                         line (PacketName body), a short pause between, and prints each packet
//                         it receives the same way
// Both may be given at once. It runs until standard input closes.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class Servers
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: Servers master FILE | game FILE [master FILE | game FILE]");
            return 2;
        }
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string file = args[i + 1];
            if (args[i] == "master") Listen(5001, client => Master(client, file));
            else Listen(5000, client => Game(client, file));
        }
        Console.WriteLine("Servers ready");
        while (Console.ReadLine() != null) { }
        return 0;
    }

    static void Listen(int port, Action<Socket> serve)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                Socket client = listener.AcceptSocket();
                client.NoDelay = true;
                new Thread(() => { try { serve(client); } catch (Exception) { } }) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    // One packet: the ID byte, then the ASCII body.
    public static byte[] Packet(byte id, string body)
    {
        byte[] text = Encoding.ASCII.GetBytes(body);
        byte[] packet = new byte[text.Length + 1];
        packet[0] = id;
        text.CopyTo(packet, 1);
        return packet;
    }

    static void Master(Socket client, string file)
    {
        byte[] buffer = new byte[1024];
        int received;
        while ((received = client.Receive(buffer)) > 0)
        {
            if (buffer[0] != (byte)MasterPacketID.GetServers) continue;
            client.Send(Packet((byte)MasterPacketID.GetServers, File.ReadAllText(file).Trim()));
        }
    }

    static void Game(Socket client, string file)
    {
        new Thread(() =>
        {
            byte[] buffer = new byte[1024];
            int received;
            try
            {
                while ((received = client.Receive(buffer)) > 0)
                    Console.WriteLine((PacketID)buffer[0] + " " + Encoding.ASCII.GetString(buffer, 1, received - 1));
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();

        foreach (string line in File.ReadAllLines(file))
        {
            if (line.Trim() == "") continue;
            Thread.Sleep(200);
            string[] parts = line.Trim().Split(' ', 2);
            PacketID id = (PacketID)Enum.Parse(typeof(PacketID), parts[0]);
            client.Send(Packet((byte)id, parts.Length > 1 ? parts[1] : ""));
        }
    }
}
