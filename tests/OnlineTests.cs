/*
 * Networked play is checked against helper programs: a servers program that plays a master server
 * list and a game server packet script written into the test's Data folder, and a host program
 * that runs a scene on commands read from standard input. The servers' output is collected on a
 * reader thread into a shared buffer, which tests poll to wait for readiness or for packets the
 * game sent. Tests either drive the host as a separate process and check what it printed, or run
 * the Game scene in process and check the remote player built from the scripted packets. Dispose
 * quits the scene first, then kills the servers if they are still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The stand-in servers, and the host for the scenes that talk to the master server, run as
// programs of their own, as a user starts them.
public class OnlineTests : SceneTest
{
    /// <summary>
    /// Set by StartServers and killed in Dispose if it has not exited.
    /// </summary>
    Process servers;
    /// <summary>
    /// Appended on the process's output thread and read by test threads, so both sides lock it.
    /// </summary>
    StringBuilder serversOutput = new StringBuilder();

    /// <summary>
    /// The servers run in Data and read their list and packet script from there; the wait allows up
    /// to 100 × 100 ms, 10 seconds, for "Servers ready", and the test goes on even if it never
    /// appears.
    /// </summary>
    void StartServers(string serverList, string packets)
    {
        Directory.CreateDirectory(Data);
        File.WriteAllText(Path.Combine(Data, "servers.txt"), serverList);
        File.WriteAllText(Path.Combine(Data, "packets.txt"), packets);
        servers = Launch(typeof(Servers).Assembly.Location, "master servers.txt game packets.txt");
        servers.OutputDataReceived += (sender, e) => { lock (serversOutput) serversOutput.AppendLine(e.Data); };
        servers.BeginOutputReadLine();
        for (int i = 0; i < 100 && !ServersSaid("Servers ready"); i++) Thread.Sleep(100);
    }

    bool ServersSaid(string text)
    {
        lock (serversOutput) return serversOutput.ToString().Contains(text);
    }

    Process Launch(string dll, string arguments)
    {
        // The DLL path is quoted so spaces survive; standard input and output are redirected,
        // which needs UseShellExecute off.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Data
        };
        return Process.Start(start);
    }

    // The host run on these commands; what it printed.
    string RunHost(string scene, params string[] commands)
    {
        // "." is the working directory Launch sets, the test's Data folder.
        Process host = Launch(typeof(Host).Assembly.Location, scene + " .");
        foreach (string command in commands) host.StandardInput.WriteLine(command);
        // Closing input ends the command stream, so the host can finish and ReadToEnd returns.
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit(10000);
        return output;
    }

    [Fact]
    public void ServerListShowsTheValidServers()
    {
        // Four entries separated by '|', fields by ';'; all four are counted as found, yet the
        // grid must hold only two widgets, one of them the full 8/8 server.
        StartServers("127.0.0.9;Full;8;8;Bazaar;0|short;entry|127.0.0.1;Open;1;8;City;1|127.0.0.5;Odd;1;8;Moon;0", "");
        string output = RunHost("ServerList", "pref MasterServerIP 127.0.0.1", "frames 100", "show Searching", "show Grid",
            "show \"Server Widget(Clone)/Players\"", "show \"Server Widget(Clone)/Connect Button\"");
        Assert.Contains("Found 4 servers", output);
        Assert.Contains("text=\"Searching for servers...\", enabled=False", output);
        Assert.Contains("childCount=2", output);
        Assert.Contains("text=\"8/8\"", output);
        Assert.Contains("IPAddress=\"127.0.0.1\", GameType=TeamDeathmatch", output);
    }

    [Fact]
    public void ServerListOutlivesTheMasterServer()
    {
        StartServers("127.0.0.1;Open;1;8;City;1", "");
        Process host = Launch(typeof(Host).Assembly.Location, "ServerList .");
        // Three commands in one write, split by the newlines.
        host.StandardInput.WriteLine("pref MasterServerIP 127.0.0.1\nframes 100\nshow Grid");
        string line;
        // Reads line by line until the first report on the grid, leaving the host running.
        while (!(line = host.StandardOutput.ReadLine()).Contains("childCount=")) { }
        Assert.Contains("childCount=1", line);
        // With the master gone and 150 more frames run, the listed server must stay in the grid.
        servers.Kill();
        host.StandardInput.WriteLine("frames 150\nshow Grid");
        host.StandardInput.Close();
        Assert.Contains("childCount=1", host.StandardOutput.ReadToEnd());
        host.WaitForExit(10000);
    }

    [Fact]
    public void ConnectButtonJoinsTheServer()
    {
        StartServers("127.0.0.1;Open;1;8;City;1", "");
        // The click waits until the list has filled in 100 frames.
        string output = RunHost("ServerList", "pref MasterServerIP 127.0.0.1", "frames 100",
            "click \"Server Widget(Clone)/Connect Button\"", "frames 50", "show \"Network Manager\"");
        Assert.Contains("Connected to game server 127.0.0.1", output);
        Assert.Contains("Connected=True", output);
    }

    [Fact]
    public void WithNoServerChosenTheGameStaysOffline()
    {
        // No ServerIP pref is set, so the manager must stay unconnected.
        Start("Game", "frames 20");
        Assert.False(Get<NetworkManager>("Network Manager").Connected);
    }

    [Fact]
    public void GameServerPacketsDriveARemotePlayerThatCanBeShot()
    {
        // The script makes player 7 join, move, change weapon, shoot, die and respawn.
        StartServers("", "PlayerJoin 7;Bob;1;2;5;11;9;\nPlayerMove 7;0.5;11.5;3.5;90;\nPlayerWeapon 7;Shotgun;\nPlayerShoot 7;\nPlayerDie 7;\nPlayerRespawn 7;0.5;11;3.5;\n");
        // The pref is set after the scene starts, and the next frames pick it up to connect.
        Start("Game", "pref ServerIP 127.0.0.1", "frames 2");
        NoMobs();
        Flat();
        bool died = false;
        RemotePlayer remote = null;
        // Each of 150 frames the remote player is looked up anew; died records whether it was ever
        // seen dead, since the respawn clears the flag.
        for (int i = 0; i < 150; i++)
        {
            Run("frames 1");
            GameObject go = GameObject.Find("Remote Player(Clone)");
            remote = go == null ? null : go.GetComponent<RemotePlayer>();
            died |= remote != null && remote.Dead;
        }
        Assert.Equal("Bob", remote.PlayerName);
        Assert.Equal(Team.Blue, remote.Team);
        Assert.True(died && !remote.Dead);
        // The respawn position, not the earlier move position, is the last target.
        Assert.Equal(new Vector3(0.5f, 11, 3.5f), remote.TargetPosition);
        Assert.Equal(90, remote.Model.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(Weapon.Shotgun, remote.SelectedWeapon);
        // The shoot packet must set the remote's gun sound playing.
        Assert.True(remote.WeaponsObject.transform.GetChild(0).GetComponent<AudioSource>().isPlaying);

        // The player's burst must produce a DamagePlayer packet for player 7 with 15 damage,
        // waited on for up to 5 seconds in the servers' output.
        Run("mouse 0 down", "frames 10", "mouse 0 up");
        for (int i = 0; i < 50 && !ServersSaid("DamagePlayer"); i++) Thread.Sleep(100);
        Assert.True(ServersSaid("DamagePlayer 7;15;"));
    }

    public override void Dispose()
    {
        // Quits the scene first, so the game stops talking before the servers go.
        base.Dispose();
        if (servers != null && !servers.HasExited) servers.Kill();
    }
}
