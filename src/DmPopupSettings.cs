/*
 * Settings popup that toggles sound and saves preferences on confirm. SoundEnabled is stored as 1
 * or 0. Each toggle, and each enable, refreshes the on/off icons and the audio volumes.
 */
using UnityEngine;

public class DmPopupSettings : JActivity {
	public GameObject soundOn;
	public GameObject soundOff;

	void OnEnable() {
		UpdateSoundOnOff();
	}

	public void OnClick_Close() {
		if(!isCurrentActive) return;

		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_Confirm() {
		if(!isCurrentActive) return;

		DmAppMgr.ins_.userInfo.SavePrefs();
		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_SoundOnOff() {
		if(!isCurrentActive) return;

		// Flips between 1 and 0, and any value other than 1 becomes 1.
		DmAppMgr.ins_.userInfo.SoundEnabled = DmAppMgr.ins_.userInfo.SoundEnabled==1 ? 0 : 1;
		UpdateSoundOnOff();
	}

	public void OnClick_Language() {
		if(!isCurrentActive) return;
	}
	
	void UpdateSoundOnOff() {
		if(DmAppMgr.ins_.userInfo.SoundEnabled == 1) {
			soundOn.SetActive(true);
			soundOff.SetActive(false);
			MyAudio.SetAudioSourceVolume(true);
			
			// With sound on and no current module (index -1), every module's audio source is set
			// with false. Machine audio is set with false whenever sound is on.
			if(DmGameMgr.ins_.GetCurrentModuleIndex() == -1) {
				DmGameMgr.ins_.SetAllModuleAudioSourceVolume(false);
			} 
			MyAudio.SetMachineAudioSourceVolume(false);
		} else {
			soundOn.SetActive(false);
			soundOff.SetActive(true);
			MyAudio.SetAudioSourceVolume(false);
		}
	}
}
