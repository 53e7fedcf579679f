/*
 * Fetches the game server list from a master server and fills a scrolling UI grid with one widget
 * per server. Start launches a thread that retries a TCP connection every second until connected,
 * then begins asynchronous receives. A second thread resends a GetServers request every five
 * seconds until a reply has been handled. Replies arrive on socket callback threads, so UI work is
 * queued as actions and run from Update. Packets are one MasterPacketID byte followed by ASCII
 * text, and Disconnect on quit ends both loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

public class ServerList : MonoBehaviour
{
	/// <summary>
	/// Static, so each new ServerList's Start replaces the socket for every instance.
	/// </summary>
	private static Socket _masterServerSocket;
	/// <summary>
	/// Default master server address, replaced in Start by the MasterServerIP preference when one
	/// is stored.
	/// </summary>
	private static string MASTERSERVER_IP = "203.0.113.10";

	private int attempts;
	private Thread connectThread;
	public bool Connected;

	/// <summary>
	/// Shared receive buffer. Each completed receive is handled as one whole packet of up to 1024
	/// bytes.
	/// </summary>
	private byte[] buffer = new byte[1024];

	public GameObject ServerWidget;
	public GameObject ServerGrid;
	public UIDraggablePanel DraggablePanel;

	/// <summary>
	/// Cleared by Disconnect to end both background loops.
	/// </summary>
	private bool runThread = true;

	/// <summary>
	/// Set on the main thread once a GetServers reply is handled, which ends PollForServers.
	/// </summary>
	private bool gotServers;

	private Queue<Action> actionQueue = new Queue<Action>();

	void Start()
	{
		_masterServerSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
		MASTERSERVER_IP = PlayerPrefs.GetString( "MasterServerIP", MASTERSERVER_IP );
		PlayerPrefs.SetInt( "Singleplayer", 0 );
		connectThread = new Thread( ConnectAttempt );
		connectThread.Start();

		Thread pollThread = new Thread( PollForServers );
		pollThread.Start();
	}

	private void PollForServers()
	{
		while( runThread && !gotServers )
		{
			// ConnectAttempt sends the first request on connecting, so this loop only repeats it
			// after five seconds without a handled reply.
			Thread.Sleep( 5000 );

			if( !gotServers )
			{
				// Before the connection exists, the send fails and SendBytes logs the error.
				SendResponse( MasterPacketID.GetServers, string.Empty );
				Debug.Log( "Polling for servers" );
			}
		}
	}

	void Update()
	{
		lock( actionQueue )
		{
			if( actionQueue.Count > 0 )
			{
				// Runs at most one queued action per frame, so a reply listing five servers needs
				// six frames to reach the UI.
				actionQueue.Dequeue()();
			}
		}
	}

	private void ConnectAttempt()
	{
		while( !Connected && runThread )
		{
			Debug.Log( "Master server connect attempt: " + attempts );

			try
			{
				attempts++;

				// Port 5001 is fixed. A failed connect is logged and retried after the one-second
				// sleep.
				_masterServerSocket.Connect( IPAddress.Parse( MASTERSERVER_IP ), 5001 );
				Connected = true;
				Debug.Log( "Connected to master server" );

				// Begin the update cycle
				BeginReceive();

				// Begin polling for servers
				SendResponse( MasterPacketID.GetServers, string.Empty );
			}
			catch( Exception e )
			{
				Debug.Log( e.ToString() );
			}

			Thread.Sleep( 1000 );
		}
	}

	private void BeginReceive()
	{
		_masterServerSocket.BeginReceive( buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback( OnReceive ), this );
	}

	private void OnReceive( IAsyncResult result )
	{
		if( !result.IsCompleted )
		{
			BeginReceive();
			return;
		}

		// Zero bytes means the master server closed the connection. No new receive is started
		// then, so receiving ends.
		int received = _masterServerSocket.EndReceive( result );

		if( received > 0 )
		{
			byte[] data = new byte[ received ];
			Array.Copy( buffer, 0, data, 0, received );

			// Got data
			MasterPacketID packetId = (MasterPacketID)data[ 0 ];

			switch( packetId )
			{
				case MasterPacketID.GetServers:
					var reply = GetBodyText( data );
					// Servers are separated by '|', and each has ';'-separated fields: address,
					// name, players, max players, map and numeric game type.
					var servers = reply.Split( '|' );

					if( servers.Length > 0 )
					{
						QueueOnMainThread( delegate()
						{
							Debug.Log( "Found " + servers.Length + " servers" );
							gotServers = true;
						} );
					}

					foreach( var srv in servers )
					{
						var parts = srv.Split( ';' );

						// Records with fewer than six fields, or with a map missing from
						// World.Maps, are skipped. A non-numeric count still throws out of the
						// callback from int.Parse.
						if( parts.Length >= 6 && IsMapLegit( parts[ 4 ] ) )
						{
							var ipAddress = parts[ 0 ];
							var name = parts[ 1 ];
							var players = int.Parse( parts[ 2 ] );
							var maxPlayers = int.Parse( parts[ 3 ] );
							var map = parts[ 4 ];
							var gameType = (GameType)int.Parse( parts[ 5 ] );

							// Each iteration declares its own locals, so every queued widget sees
							// its own server's values.
							QueueOnMainThread( delegate()
							{

								// Hide search label
								GameObject.Find( "Searching" ).GetComponent<UILabel>().enabled = false;

								// Instantiate a server widget in the scroll panel
								var serverWidget = (GameObject)Instantiate( ServerWidget, ServerGrid.transform.position, Quaternion.identity );
								serverWidget.transform.parent = ServerGrid.transform;
								serverWidget.transform.localScale = new Vector3( 1, 1, 1 );
								
								// Set attributes
								serverWidget.transform.FindChild( "Name" ).gameObject.GetComponent<UILabel>().text = name;
								serverWidget.transform.FindChild( "IP Address" ).gameObject.GetComponent<UILabel>().text = ipAddress;
								serverWidget.transform.FindChild( "Players" ).gameObject.GetComponent<UILabel>().text = String.Format( "{0}/{1}", players, maxPlayers );
								serverWidget.transform.FindChild( "Map" ).gameObject.GetComponent<UILabel>().text = map;
								serverWidget.transform.FindChild( "Game Type" ).gameObject.GetComponent<UILabel>().text = gameType.ToString();

								// A full server, e.g. 8/8, hides the connect button; 3/8 leaves it
								// pointed at this address and game type.
								if( players < maxPlayers )
								{
									// Setup the connect button
									serverWidget.transform.FindChild( "Connect Button" ).gameObject.GetComponent<ConnectButton>().IPAddress = ipAddress;
									serverWidget.transform.FindChild( "Connect Button" ).gameObject.GetComponent<ConnectButton>().GameType = gameType;
								}
								else
								{
									serverWidget.transform.FindChild( "Connect Button" ).gameObject.SetActive( false );
								}

								// Apply world map image
								serverWidget.transform.FindChild( "Map Image" ).gameObject.GetComponent<UISprite>().spriteName = "Map Image - " + map;
								// Links the widget to the panel so dragging it scrolls the list.
								serverWidget.GetComponent<UIDragPanelContents>().draggablePanel = DraggablePanel;

								// Lays the newly parented widget out among the others in the grid.
								ServerGrid.GetComponent<UIGrid>().Reposition();

							} );
						}
					}

					break;
			}

			BeginReceive();
		}
	}

	/// <summary>
	/// Exact, case-sensitive match against the names in World.Maps.
	/// </summary>
	private bool IsMapLegit( string map )
	{
		for( int i = 0; i < World.Maps.Length; i++ )
		{
			if( World.Maps[ i ] == map )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Drops the id byte and decodes the rest as ASCII. A packet of only the id byte gives an empty
	/// string.
	/// </summary>
	private static string GetBodyText( byte[] data )
	{
		byte[] body = new byte[ data.Length - 1 ];
		Array.Copy( data, 1, body, 0, body.Length );
		return Encoding.ASCII.GetString( body );
	}

	public void QueueOnMainThread( Action a )
	{
		lock( actionQueue )
		{
			actionQueue.Enqueue( a );
		}
	}

	/// <summary>
	/// Example: GetServers with an empty body becomes a single byte, the id.
	/// </summary>
	public void SendResponse( MasterPacketID packetId, string response )
	{
		var packet = new byte[] { (byte)packetId };
		var postfix = Encoding.ASCII.GetBytes( response );

		var final = new byte[ packet.Length + postfix.Length ];
		Array.Copy( packet, final, packet.Length );
		Array.Copy( postfix, 0, final, packet.Length, postfix.Length );

		SendBytes( final );
	}

	public void SendBytes( byte[] buffer )
	{
		try
		{
			_masterServerSocket.Send( buffer );
		}
		catch( SocketException e )
		{
			Debug.Log( e.Message );
		}
	}

	void OnApplicationQuit()
	{
		Disconnect();
	}

	public void Disconnect()
	{
		// Send shutdown notifier so remote streams know about the close
		try
		{
			// Throws if the socket never connected; the catch below still closes it.
			_masterServerSocket.Shutdown( SocketShutdown.Both );

			// I don't know why but some bytes are left behind...flush these out
			try
			{
				var bytesLeft = 0;

				do
				{
					bytesLeft = _masterServerSocket.Receive( buffer );
				} while( bytesLeft > 0 );
			}
			catch
			{
			}

			// Close client socket
			_masterServerSocket.Close();
		}
		catch( Exception e )
		{
			Debug.Log( e.Message );
			_masterServerSocket.Close();
		}

		Debug.Log( "Disconnected" );

		// Both loops check runThread on their next pass, so each can take up to one sleep interval
		// to exit.
		runThread = false;
		Connected = false;
	}
}
