/*
 * Serializable record of a character's age, job, body size, height and weight.
 */
using UnityEngine;

[System.Serializable]
public class DmCharInfo
{
	public int age;
	public string job;
	public string bodySize;
	public int height;
	public int weight;
}
