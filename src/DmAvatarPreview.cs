/*
 * Shows an avatar as a turnable sprite sheet. SetAvatarCostume picks one of four frame lists for
 * an avatar, and horizontal touch drags inside a screen band step through the frames, wrapping at
 * both ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmAvatarPreview : MonoBehaviour 
{
	public float					roationSensitivity = 0.2f;
	public float					minXWeight;
	public float					maxXWeight;
	public UI2DSprite				container;

	List<Sprite>					currentCostume;

	float							movedX;
	int								currentFrame;

	float							minXInPixels;
	float							maxXInPixels = 1f;

	int								numSheets;
	void Start()
	{
		// The touch band is scaled from screen height, not width. For example, with height 1080
		// and weights 0.2 and 0.8, the band runs from x 216 to 864.
		minXInPixels = Screen.currentResolution.height * minXWeight;
		maxXInPixels = Screen.currentResolution.height * maxXWeight;
		SetAvatarCostume(DmAppMgr.ins_.userInfo.AvatarType, 0);
	}

	void Update()
	{
		if (Input.touchCount > 0)
		{
			// Only the first touch's position is tested, but the phase of every touch is then
			// processed.
			if(Input.touches[0].position.x > minXInPixels)
				if(Input.touches[0].position.x < maxXInPixels)
			{
				foreach (Touch touch in Input.touches)
				{
					switch(touch.phase)
					{
					case TouchPhase.Began:
						movedX = 0;
						break;
					case TouchPhase.Moved:
						// The drag is inverted and scaled. For example, with sensitivity 0.2, a
						// 30-pixel move to the right gives -6, so the view steps back 6 frames and
						// the fractional remainder is dropped.
						movedX += touch.deltaPosition.x * -roationSensitivity;
						if(Mathf.Abs(movedX)>1)
						{
							currentFrame += (int)movedX;
							// Wraps into the range 0 to numSheets - 1; with 24 frames, -3 becomes
							// 21.
							while(currentFrame < 0)
							{
								currentFrame += numSheets;
							}
							while(currentFrame >= numSheets)
							{
								currentFrame -= numSheets;
							}
							container.sprite2D = currentCostume[currentFrame];
							movedX = 0;
						}
						break;
					case TouchPhase.Canceled:
						movedX = 0;
						break;
					case TouchPhase.Ended:
						movedX = 0;
						break;
					}
				}
			}
		}
	}

	public void SetAvatarCostume(int avatarType, int costume)
	{
		switch(costume)
		{
		case 0: currentCostume = DmAppMgr.ins_.femaleAvatars[avatarType].underwearSheets;
			break;
		case 1: currentCostume = DmAppMgr.ins_.femaleAvatars[avatarType].putonSheets1;
			break;
		case 2: currentCostume = DmAppMgr.ins_.femaleAvatars[avatarType].putonSheets2;
			break;
		case 3: currentCostume = DmAppMgr.ins_.femaleAvatars[avatarType].putonSheets3;
			break;
		}
		// A costume value outside 0 to 3 keeps the previous frame list. The view always resets to
		// frame 0.
		currentFrame = 0;
		container.sprite2D = currentCostume[currentFrame];
		numSheets = currentCostume.Count;
	}
}
