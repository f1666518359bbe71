using System;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Network logging and connection checks.
/// </summary>
public static class NetWorkUtil
{
	public static void Log(string msg)
	{
		Debug.Log("[NET] " + msg);
	}

	public static void PVPLog(string msg)
	{
		Debug.Log("[PVP] " + msg);
	}

	/// <summary>
	/// True while the client's socket is connected and the peer has not closed it (a readable
	/// socket with nothing to read means the peer closed). The callers close the client themselves.
	/// </summary>
	public static bool IsOnline(ref TcpClient client)
	{
		if (client == null)
		{
			return false;
		}
		try
		{
			Socket socket = client.Client;
			if (socket == null || !socket.Connected)
			{
				return false;
			}
			return !(socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0);
		}
		catch (SocketException)
		{
			return false;
		}
		catch (ObjectDisposedException)
		{
			return false;
		}
	}

	public static bool IsConnectInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
