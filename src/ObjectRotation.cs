/*
 * Spins its object about the z axis at _RotSpeed degrees per second, with LeftOn choosing forward
 * or back; it can first turn to a random start angle.
 */
using UnityEngine;

public class ObjectRotation : MonoBehaviour 
{
	public bool RandomStartRotate = false;
	public bool LeftOn = false;
	public float _RotSpeed = 92.0f;
	
	void Start () 
	{
		if (RandomStartRotate == true)
		{
			// The int range gives a whole-degree start angle from 0 to 999.
			this.transform.Rotate(Vector3.forward * Random.Range(0, 1000));
		}
	}

	void Update () 
	{
		// At zero speed no rotation is applied at all.
		if(_RotSpeed == 0.0f)
			return;
		if(LeftOn == true)
			this.transform.Rotate(Vector3.forward * Time.deltaTime * _RotSpeed);
		else
			this.transform.Rotate(Vector3.back * Time.deltaTime * _RotSpeed);
	}
}
