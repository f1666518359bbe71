/*
 * Holds one room host's advertised data and converts it to and from dash-separated UDP broadcast
 * text. ToUDPString builds the text that a service sends. ParseUDPData rebuilds a host from
 * received text, taking the address from the sender rather than from the text. LANSClient uses
 * m_iTimeCount to drop hosts that go quiet.
 */
using UnityEngine;
using System;
using System.Net;

public class LANSHost
{
	/*##进程变量,只在声明的类中进行使用##*/
	public string m_sIpAddress = string.Empty;							//主机地址
	public int m_iPort = 0;												//端口
	public int m_iVersion = 0;											//版本
	public int m_iTimeCount = 0;										//时间计时器

	public string m_sName = string.Empty;								//玩家姓名
	public string m_sHeadUrl = string.Empty;							//玩家头像
	public int m_iWinCount = 0;											//玩家胜场
	public int m_iLostCount = 0;										//玩家负场
	public int m_iEnvIndex = 0;											//游戏环境

	/*##公共方法##*/
	#region 构造函数
	public LANSHost()
	{
		m_sIpAddress = string.Empty;						//主机地址
		m_iPort = 0;										//端口
		m_iVersion = 0;										//版本
		m_iTimeCount = 0;									//时间计时器

		m_sName = string.Empty;								//玩家姓名
		m_sHeadUrl = string.Empty;							//玩家头像
		m_iWinCount = 0;									//玩家胜场
		m_iLostCount = 0;									//玩家负场
		m_iEnvIndex = 0;									//游戏环境
	}

	public LANSHost(string name, string headUrl, int winCount, int lostCount, int envIndex)
	{
		m_sIpAddress = string.Empty;						//主机地址
		m_iPort = 0;										//端口
		m_iVersion = 0;										//版本
		m_iTimeCount = 0;									//时间计时器

		m_sName = name;										//玩家姓名
		m_sHeadUrl = headUrl;								//玩家头像
		m_iWinCount = winCount;								//玩家胜场
		m_iLostCount = lostCount;							//玩家负场
		m_iEnvIndex = envIndex;								//游戏环境
	}

	public LANSHost(string ip, int port, int version, string name, string headUrl, int winCount, int lostCount, int envIndex)
	{
		m_sIpAddress = ip;									//主机地址
		m_iPort = port;										//端口
		m_iVersion = version;								//版本
		m_iTimeCount = 0;									//时间计时器

		m_sName = name;										//玩家姓名
		m_sHeadUrl = headUrl;								//玩家头像
		m_iWinCount = winCount;								//玩家胜场
		m_iLostCount = lostCount;							//玩家负场
		m_iEnvIndex = envIndex;								//游戏环境
	}
	#endregion

	#region 实例方法
	public string ToString()
	{
		return string.Format("m_sIpAddress={0} m_iPort={1} m_iVersion={2} m_iTimeCount={3} m_sName={4} m_sHeadUrl={5} m_iWinCount={6} m_iLostCount={7} m_iEnvIndex={8}", m_sIpAddress, m_iPort, m_iVersion, m_iTimeCount, m_sName, m_sHeadUrl, m_iWinCount, m_iLostCount, m_iEnvIndex);
	}

	/// <summary>
	/// Field order is marker, name, version, port, head url, wins, losses, environment, and
	/// ParseUDPData reads fields by these positions. For example, name Ann, version 3, port 9000,
	/// an empty url, 5 wins, 2 losses and environment 1 give marker-Ann-3-9000--5-2-1.
	/// </summary>
	public string ToUDPString()
	{
		return "vectorservicestart-" + Escape(m_sName) + "-" + m_iVersion + "-" + m_iPort + "-" + Escape(m_sHeadUrl) + "-" + m_iWinCount + "-" + m_iLostCount + "-" + m_iEnvIndex;
	}

	/// <summary>
	/// Copies every field, including the count; LANSClient resets the count afterwards.
	/// </summary>
	public void CopyInstance(LANSHost lh)
	{
		m_sIpAddress = lh.m_sIpAddress;						//主机地址
		m_iPort = lh.m_iPort;								//端口
		m_iVersion = lh.m_iVersion;							//版本
		m_iTimeCount = lh.m_iTimeCount;						//时间计时器

		m_sName = lh.m_sName;								//玩家姓名
		m_sHeadUrl = lh.m_sHeadUrl;							//玩家头像
		m_iWinCount = lh.m_iWinCount;						//玩家胜场
		m_iLostCount = lh.m_iLostCount;						//玩家负场
		m_iEnvIndex = lh.m_iEnvIndex;						//游戏环境
	}

	public IPEndPoint GetEndPoint()
	{
		// IPAddress.Parse throws when m_sIpAddress is not an IP address in text form.
		return new IPEndPoint(IPAddress.Parse(m_sIpAddress), m_iPort);
	}
	#endregion

	#region 静态方法
	// the name and the head url go escaped (null as empty), so a '-' in them does not split the fields
	private static string Escape(string field)
	{
		// EscapeDataString leaves '-' unescaped, so it is replaced separately; a-b c becomes
		// a%2Db%20c.
		return Uri.EscapeDataString(field ?? string.Empty).Replace("-", "%2D");
	}

	public static LANSHost ParseUDPData(string msg, string address)
	{
		// Split keeps empty fields, so an empty url still occupies its position.
		string[] infos = msg.Split(new char[] { '-' });
		// Needs at least the marker, name, version and port. Missing later fields default to an
		// empty url and zeros. Any other message returns null, and a non-numeric field makes
		// int.Parse throw.
		if (infos.Length >= 4 && infos[0] == "vectorservicestart")
		{
			// Version is read from position 2 and port from position 3, matching the constructor's
			// port-then-version order.
			LANSHost newHost = new LANSHost(address, int.Parse(infos[3]), int.Parse(infos[2]), Uri.UnescapeDataString(infos[1]),
										infos.Length > 4 ? Uri.UnescapeDataString(infos[4]) : string.Empty, infos.Length > 5 ? int.Parse(infos[5]) : 0,
										infos.Length > 6 ? int.Parse(infos[6]) : 0, infos.Length > 7 ? int.Parse(infos[7]) : 0);
			return newHost;
		}
		else
		{
			return null;
		}
	}
	#endregion
}
