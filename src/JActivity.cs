/*
 * Base window for the stack that JActivityMgr drives; the manager calls the resume, pause and
 * pop-back hooks, and subclasses can override them. Each hook shows or hides the window's object
 * and keeps isCurrentActive in step.
 */
using UnityEngine;

public class JActivity : MonoBehaviour 
{
	public JActivityDirection appearDirection;
	public bool isPopup = false;    // default false
	/// <summary>
	/// This can be false while the object is still shown, when a popup sits above this window.
	/// </summary>
	[ReadOnly]
	public bool isCurrentActive;
	public bool backButtonEnabled = true;	// default true

	public virtual void OnPopBackActivity()
	{
		// Every direction, kCenter included, ends the same way: the window is marked inactive and
		// hidden.
		switch(appearDirection)
		{
		case JActivityDirection.kCenter:
			this.isCurrentActive = false;	
			this.gameObject.SetActive(false);
			break;
			
		case JActivityDirection.kLeft:
		case JActivityDirection.kRight:
		case JActivityDirection.kUp:
		case JActivityDirection.kDown:
		case JActivityDirection.kNone:
			this.isCurrentActive = false;	
			this.gameObject.SetActive(false);
			break;
		}
	}

	public virtual void OnResumeActivity()
	{
		this.isCurrentActive = true;	
		this.gameObject.SetActive(true);
	}
	
	public virtual void OnPauseActivity()
	{
		this.isCurrentActive = false;	
		this.gameObject.SetActive(false);
	}
}
