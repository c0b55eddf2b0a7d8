/*
 * Runs one timed direction prompt at a time. Start picks a direction (at random when none is
 * given) and resets the clock. Each Update adds the frame time and fires handleStart once the
 * clock passes that direction's start time, then later fires handleEnd with the prompted and
 * answered directions. The prompt ends when End delivers an answer or when the clock reaches the
 * end time set by SetTime, and Update does nothing until the first Start.
 */
using UnityEngine;
using System;
using System.Linq;

public class QTE
{
	public enum Types
	{
		Up,
		Down,
		Left,
		Right,
		
		Max
	}
	
	enum Status
	{
		None,
		Start,
		End,
	}
	
	Status m_status = Status.None;
	float m_time = 0.0f;
	
	Utils.RndSequences<Types> m_rndTypes = new Utils.RndSequences<Types>
		(Types.Up,Types.Down,Types.Left,Types.Right);
	Types m_srcType = Types.Max;
	Types m_dstType = Types.Max;
	bool m_end = false;
	
	public Types type { get { return m_srcType; } }
	
	Action<Types> m_handleStart = null;
	Action<Types,Types> m_handleEnd = null;	
	public System.Action<Types> handleStart { get { return m_handleStart; } set { m_handleStart = value; } }
	public System.Action<Types,Types> handleEnd { get { return m_handleEnd; } set { m_handleEnd = value; } }
	public bool isStarted { get { return m_status == Status.Start; } }
	
	public struct EvtTime
	{
		public float start;
		public float end;
		
		public EvtTime(float s, float e) 
		{
			start = s;
			end = e;
		}
	}
	EvtTime[] m_evtTimes = new EvtTime[(int)Types.Max];
	
	
	public void Update()
	{
		if (m_srcType == Types.Max)
		{
			return;
		}
		
		EvtTime evtTime = m_evtTimes[(int)m_srcType];
		
		m_time += Time.deltaTime;
		// Capping the clock at end lets the timeout check below trigger exactly at evtTime.end.
		m_time = Mathf.Min(m_time, evtTime.end);
		
		if (m_status == Status.None && m_time > evtTime.start)
		{
			m_status = Status.Start;
			if (m_handleStart != null) { m_handleStart(m_srcType); } 
		}
		else if (m_status == Status.Start)
		{
			if (m_time >= evtTime.end || m_end) 
			{ 
				m_status = Status.End; 
				// On a timeout m_dstType is still Max, so handlers receive Max as the answer.
				if (m_handleEnd != null) { m_handleEnd(m_srcType, m_dstType); }
			}
		}
	}
	
	public void SetTime(Types type, float start, float end)
	{
		if (type != Types.Max)
		{
			m_evtTimes[(int)type] = new EvtTime(start, end);
		}
		else
		{ 
			for (int k=0; k<(int)Types.Max; ++k)
			{
				m_evtTimes[k] = new EvtTime(start, end);
			}
		}
	}
	
	public void Start(Types type = Types.Max)
	{
		m_srcType = (type != Types.Max ? type : m_rndTypes.Gen());
		m_dstType = Types.Max;
		m_status = Status.None;
		m_time = 0.0f;
		m_end = false;
	}

	public void End(Types type)
	{
		// Answers given before handleStart has fired, or after the prompt ended, are ignored.
		if (m_status != Status.Start)
		{
			return;
		}
		m_dstType = type;
		m_end = true;
	}
	
	public static Types TypesByInputDirection(InputController.DirectionTypes type) 
	{ 
		switch (type)
		{
		case (InputController.DirectionTypes.Up):		return Types.Up;
		case (InputController.DirectionTypes.Down):		return Types.Down;
		case (InputController.DirectionTypes.Left):		return Types.Left;
		case (InputController.DirectionTypes.Right):	return Types.Right;
		default:				return Types.Max;
		}
	}
}
