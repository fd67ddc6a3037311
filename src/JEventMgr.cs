/*
 * Runs delayed show or hide requests. AddActiveFlagEvent queues a target with a countdown, and
 * Update ticks every countdown each frame, applies the ones that reach zero and then removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class JEventMgr : MonoBehaviour 
{
	public enum JEventType
	{
		SetActive = 0,
		SetInactive = 1,
	}

	public class JEvent
	{
		public GameObject target;
		public JEventType eventType;
		public float delayTime;
	}

	public static JEventMgr ins_;
	public List<JEvent> events = new List<JEvent>(64);
	public List<JEvent> execs = new List<JEvent>(16);

	void Awake()
	{
		ins_ = this;
	}

	void Update()
	{
		if (events.Count == 0)
			return;

		foreach (JEvent v in events)
		{
			v.delayTime -= Time.deltaTime;
			if (v.delayTime <= 0f)
			{
				execs.Add(v);
				switch (v.eventType)
				{
				case JEventType.SetActive:		v.target.SetActive(true); break;
				case JEventType.SetInactive:	v.target.SetActive(false); break;
				}
			}
		}

		// Removal waits until after the loop because a List cannot be changed while foreach is
		// enumerating it.
		if (execs.Count > 0)
		{
			foreach (JEvent v in execs)
			{
				events.Remove(v);
			}
			execs.Clear();
		}
	}

	public void AddActiveFlagEvent(GameObject target, bool active, float delay)
	{
		JEvent e = new JEvent();
		e.target = target;
		e.eventType = active ? JEventType.SetActive : JEventType.SetInactive;
		// A delay of zero or less fires on the next Update.
		e.delayTime = delay;
		events.Add(e);
	}
}
