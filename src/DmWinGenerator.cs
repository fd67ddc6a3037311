/*
 * Supplies scripted win results set in the Inspector, each giving a symbol, a count and a line;
 * GetNext hands them out in order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[System.Serializable]
public class DmWinResult
{
	public int 	symbol;
	public int 	count;
	public int 	line = 1;

	public DmWinResult()
	{
	}
}

public class DmWinGenerator : MonoBehaviour
{
	public bool 		looped = false;					// repeats resultSet   "resultsX"
	public int 			currentSet = 0;          		// results index selector
	public List<DmWinResult> 	results0;
	public List<DmWinResult> 	results1;
	public List<DmWinResult> 	results2;
	public List<DmWinResult> 	results3;
	public List<DmWinResult> 	results4;
	private int 		counter = -1;

	public DmWinResult GetNext()
	{
		// Pre-increments counter from -1, so the first call returns results0[0]; past the end it
		// returns null on every later call while counter keeps growing.
		if ( (++counter) < results0.Count)
			return results0[counter];
		
		return null;
	}


}
