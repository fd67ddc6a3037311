using UnityEngine;

/// <summary>
/// Adds nothing to JSlotWins.
/// </summary>
public class JSlotWinsDefault : JSlotWins
{

}
