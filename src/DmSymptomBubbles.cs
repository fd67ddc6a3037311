/*
 * Inherits DmSymptom's timing and effect unchanged and adds no members.
 */
using UnityEngine;

public class DmSymptomBubbles : DmSymptom
{
}
