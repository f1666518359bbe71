/*
 * Holds one room member's id and two thread-safe queues: requests waiting to be sent and responses
 * received for this player. LANSClient fills the response queue and drains the local player's
 * request queue from its TCP thread. Enqueues are dropped once DisAbleOnline marks the player
 * offline, which also empties both queues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using ProtoBuf;
using com.vector.NetworkData;

public class LANSPlayer
{
	/*##进程变量,只在声明的类中进行使用##*/
	public int idleTime;
	public bool isOnline;
	public ulong id;
	public TcpClient tcpClient;
	public bool isWaitHeartBeat;						//等待计让它时器

	/*##对象变量,通常是一个相同类型的变量都需要使用，比如enemy相同行为使用这种方式##*/
	public int timeCount;

	/// <summary>
	/// Each single call takes a lock, and Dequeue on an empty queue throws, so callers check the
	/// count first, as the TCP thread does.
	/// </summary>
	private Queue requestEvents = Queue.Synchronized(new Queue());
	private Queue responseEvents = Queue.Synchronized(new Queue());


	/*##公共方法##*/
	#region Constructor
	public LANSPlayer(ulong id) {
		this.id = id;
		this.isOnline = true;
	}
	#endregion

	#region Instance Methods
	public int CountResponseEvent(){
		return responseEvents.Count;
	}

	public int CountRequestEvent(){
		return requestEvents.Count;
	}

	public void EnqueueResponseEvent(LocalEvent newInfo){
		if(isOnline){
			responseEvents.Enqueue(newInfo);
		}
	}

	public void EnqueueRequestEvent(LocalEvent newInfo){
		if(isOnline){
			requestEvents.Enqueue(newInfo);
		}
	}

	public LocalEvent DequeueResponseEvent(){
		return (LocalEvent)responseEvents.Dequeue();
	}

	public LocalEvent DequeueRequestEvent(){
		return (LocalEvent)requestEvents.Dequeue();
	}

	public bool IsOnline(){
		return isOnline;
	}

	public void DisAbleOnline(){
		timeCount = 0;
		isOnline = false;
		requestEvents.Clear();
		responseEvents.Clear();
	}

	public void ClearRequestEvent(){
		requestEvents.Clear();
	}
	public void ClearResponseEvent(){
		responseEvents.Clear();
	}

	/// <summary>
	/// With no body, playerEvent stays null, as for the HEARTBEAT reply.
	/// </summary>
	public LocalEvent BuildEvent (LocalMsgType msgType, byte[] body = null) {
		LocalEvent serviceData = new LocalEvent();
		serviceData.id = id;
		serviceData.msgType = msgType;
		serviceData.playerEvent = body;

		return serviceData;
	}
	#endregion

}
