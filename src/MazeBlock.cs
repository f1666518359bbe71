/*
 * A serializable record of one maze move: grid position, arrow, role event, timestamp and
 * free-form extra fields. BuildMazeEvent and BuildMazeBlock convert to and from the network
 * MazeEvent field by field. A round trip keeps position, arrow, role event, outTimeStamp and the
 * four extras; inTimeStamp is not carried.
 */
using System;
using com.vector.NetworkData;
using UnityEngine;

[Serializable]
public class MazeBlock
{
    //会变更的因素
	public MazePos mazePos;
    public MazeArrow arrow = default(MazeArrow);

	//以下因素专门用于记录，不变的
    public float inTimeStamp = 0;
    public float outTimeStamp = 0;

    public MazeRoleEvent roleEvent = default(MazeRoleEvent);

    public bool extraBool = false;
    public int extraInt = 0;
    public float extraFloat = 0;
    public string extraStr;

	/// <summary>
	/// The arrow and the extras keep their defaults until set after construction.
	/// </summary>
	public MazeBlock(MazePos mazePos, MazeRoleEvent roleEvent, float outTimeStamp)
	{
		this.mazePos = mazePos;
        this.outTimeStamp = outTimeStamp;
		this.roleEvent = roleEvent;
	}

    public MazeEvent BuildMazeEvent()
    {
        MazeEvent mazeEvent = new MazeEvent();
		mazeEvent.m_Row = mazePos.m_Row;
		mazeEvent.m_Col = mazePos.m_Col;
		mazeEvent.arrow = arrow;
		// outTimeStamp travels as the event timestamp, and the type is always PLAY_EVENT.
		mazeEvent.timestamp = outTimeStamp;
		mazeEvent.roleEvent = roleEvent;
		mazeEvent.type = MazeEventType.PLAY_EVENT;

        mazeEvent.extraInt = extraInt;
        mazeEvent.extraFloat = extraFloat;
        mazeEvent.extraStr = extraStr;
        mazeEvent.extraBool = extraBool;

        return mazeEvent;
    }

    public static MazeBlock BuildMazeBlock(MazeEvent mazeEvent)
    {
        // The event timestamp comes back as outTimeStamp.
        MazeBlock block = new MazeBlock(new MazePos(mazeEvent.m_Row, mazeEvent.m_Col), mazeEvent.roleEvent, mazeEvent.timestamp);
        block.arrow = mazeEvent.arrow;
        block.extraInt = mazeEvent.extraInt;
        block.extraFloat = mazeEvent.extraFloat;
        block.extraStr = mazeEvent.extraStr;
        block.extraBool = mazeEvent.extraBool;
        return block;
    }
}
