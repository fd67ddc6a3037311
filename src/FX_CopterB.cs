/*
 * Empty MonoBehaviour that FX_Copter references and activates as its second copter.
 */
using UnityEngine;

public class FX_CopterB : MonoBehaviour 
{
}
