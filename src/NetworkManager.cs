/*
 * Keeps one TCP connection to a game server and passes data between socket threads and Unity's
 * main thread. Start reads the server address saved in PlayerPrefs and starts a background thread
 * that retries the connection. Once connected, each asynchronous receive turns its bytes into a
 * packet and queues the handling on actionQueue, which Update drains on the main thread. Update
 * also sends ResponseQueue while Connected. Connected is written by socket threads and read by the
 * main thread, and OnApplicationQuit stops the retry loop and closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Connects to the chosen game server on a background thread, sends the queued responses and turns
/// the server's packets into remote players. With no server chosen it stays offline.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	public const int GAMESERVER_PORT = 5000;

	public GameObject RemotePlayerPrefab;
	/// <summary>
	/// Sent in order by Update, only while connected; it is used here without a lock.
	/// </summary>
	public Queue<Response> ResponseQueue = new Queue<Response>();
	public Dictionary<int, RemotePlayer> Players = new Dictionary<int, RemotePlayer>();
	public bool Connected;

	private Socket _gameServerSocket;
	/// <summary>
	/// A read fills at most 1024 bytes: the ID byte and up to 1023 body characters.
	/// </summary>
	private byte[] buffer = new byte[1024];
	private bool runThread = true;
	/// <summary>
	/// Work queued by the receive callback for the main thread; every access locks it.
	/// </summary>
	private Queue<Action> actionQueue = new Queue<Action>();

	void Start()
	{
		// ConnectButton remembers the server
		string serverIP = PlayerPrefs.GetString( "ServerIP" );

		// GetString gives an empty string when no ServerIP was saved; then no socket or thread is
		// made.
		if( serverIP == string.Empty )
		{
			Debug.Log( "No server chosen: playing offline" );
			return;
		}

		_gameServerSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
		// Connect blocks, so it runs on its own thread; as a background thread it does not keep
		// the process alive.
		Thread connectThread = new Thread( () => ConnectAttempt( serverIP ) );
		connectThread.IsBackground = true;
		connectThread.Start();
	}

	void Update()
	{
		lock( actionQueue )
		{
			while( actionQueue.Count > 0 )
			{
				// Actions run while the lock is held, so a receive callback waits to enqueue until
				// they finish.
				actionQueue.Dequeue()();
			}
		}

		// Responses queued before the connection wait here until Connected is set.
		while( Connected && ResponseQueue.Count > 0 )
		{
			SendResponse( ResponseQueue.Dequeue() );
		}
	}

	private void ConnectAttempt( string serverIP )
	{
		// Retries once per second until connected or quit
		while( !Connected && runThread )
		{
			try
			{
				// A text that is not an IP address makes Parse throw, which is caught and retried
				// each second like a failed connect.
				_gameServerSocket.Connect( IPAddress.Parse( serverIP ), GAMESERVER_PORT );
				Connected = true;
				Debug.Log( "Connected to game server " + serverIP );
				// Receiving starts from the connect thread, and the loop then ends because
				// Connected is set.
				BeginReceive();
			}
			catch( Exception e )
			{
				Debug.Log( "Game server connect attempt: " + e.Message );
				Thread.Sleep( 1000 );
			}
		}
	}

	private void BeginReceive()
	{
		// Started again by OnReceive after each packet is queued, so only one receive is pending
		// at a time.
		_gameServerSocket.BeginReceive( buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback( OnReceive ), this );
	}

	/// <summary>
	/// One read is one packet: the ID byte, then the ASCII body. Unity objects are only touched on
	/// the main thread.
	/// </summary>
	private void OnReceive( IAsyncResult result )
	{
		try
		{
			int received = _gameServerSocket.EndReceive( result );

			// Zero bytes means the server closed the connection; no further receive is started.
			if( received == 0 )
			{
				Connected = false;
				Debug.Log( "Game server closed the connection" );
				return;
			}

			PacketID packetId = (PacketID)buffer[ 0 ];
			// The body is everything after the ID byte; a one-byte read gives an empty body.
			string body = Encoding.ASCII.GetString( buffer, 1, received - 1 );

			lock( actionQueue )
			{
				actionQueue.Enqueue( () => HandlePacket( packetId, body ) );
			}

			BeginReceive();
		}
		catch( Exception e )
		{
			Connected = false;
			Debug.Log( "Game server connection lost: " + e.Message );
		}
	}

	/// <summary>
	/// Bodies are fields ending in ';', the remote player's handle first.
	/// </summary>
	public void HandlePacket( PacketID packetId, string body )
	{
		string[] parts = body.Split( ';' );
		// A trailing ';' leaves an empty last field. For "3;1.5;2;0;90;" the handle is 3, the
		// position (1.5, 2, 0) and the yaw 90.
		int handle = int.Parse( parts[ 0 ] );
		RemotePlayer player;
		// An unknown handle leaves player null; only PlayerJoin creates a player.
		Players.TryGetValue( handle, out player );

		switch( packetId )
		{
			case PacketID.PlayerJoin:
				// handle;name;team;weapon;x;y;z;
				Vector3 position = ParsePosition( parts, 4 );
				GameObject newPlayer = (GameObject)Instantiate( RemotePlayerPrefab, position, Quaternion.identity );
				player = newPlayer.GetComponent<RemotePlayer>();
				player.Handle = handle;
				player.PlayerName = parts[ 1 ];
				player.Team = (Team)Enum.Parse( typeof( Team ), parts[ 2 ] );
				player.TargetPosition = position;
				player.SetWeapon( (Weapon)Enum.Parse( typeof( Weapon ), parts[ 3 ] ) );
				// A join for a handle already present replaces its entry with the new object.
				Players[ handle ] = player;
				break;

			case PacketID.PlayerMove:
				// handle;x;y;z;yaw;
				player.TargetPosition = ParsePosition( parts, 1 );
				// Only yaw is sent; pitch and roll stay zero.
				player.TargetRotation = Quaternion.Euler( 0, ParseFloat( parts[ 4 ] ), 0 );
				break;

			case PacketID.PlayerShoot:
				player.Shoot();
				break;

			case PacketID.PlayerWeapon:
				// handle;weapon;
				player.SetWeapon( (Weapon)Enum.Parse( typeof( Weapon ), parts[ 1 ] ) );
				break;

			case PacketID.PlayerDie:
				player.Die();
				break;

			case PacketID.PlayerRespawn:
				// handle;x;y;z;
				player.Respawn( ParsePosition( parts, 1 ) );
				break;
		}
	}

	private static Vector3 ParsePosition( string[] parts, int first )
	{
		return new Vector3( ParseFloat( parts[ first ] ), ParseFloat( parts[ first + 1 ] ), ParseFloat( parts[ first + 2 ] ) );
	}

	private static float ParseFloat( string text )
	{
		// InvariantCulture reads '.' as the decimal point in every locale.
		return float.Parse( text, System.Globalization.CultureInfo.InvariantCulture );
	}

	/// <summary>
	/// One ID byte, then the ASCII body, as ServerList sends.
	/// </summary>
	public void SendResponse( Response response )
	{
		byte[] body = Encoding.ASCII.GetBytes( response.Body );
		byte[] packet = new byte[ body.Length + 1 ];
		packet[ 0 ] = (byte)response.PacketID;
		Array.Copy( body, 0, packet, 1, body.Length );

		try
		{
			// Runs on the main thread from Update; only SocketException is caught.
			_gameServerSocket.Send( packet );
		}
		catch( SocketException e )
		{
			Debug.Log( e.Message );
		}
	}

	void OnApplicationQuit()
	{
		// The retry loop stops after its current attempt or sleep.
		runThread = false;
		Connected = false;

		// The socket is null when playing offline.
		if( _gameServerSocket != null )
		{
			_gameServerSocket.Close();
		}
	}
}
