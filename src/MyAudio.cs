/*
 * Static helpers that mute, unmute or stop AudioSources under the objects returned by
 * GameObjectManager.GetRoots. Each method fetches the roots first. When fewer than five come back,
 * it makes the scene "calvetix" active, and the loops still walk the roots fetched before the
 * switch. SetMachineAudioSourceVolume acts only when the user's SoundEnabled is 1. It touches only
 * roots whose name contains "Game Unit", plus every module UI listed by DmGameMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyAudio : MonoBehaviour
{
    public static void SetAudioSourceVolume(bool soundOn)
    {
        UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        GD.SLog("0 scene_roots "+scene.name);
        GameObject[] roots = GameObjectManager.GetRoots();

        GD.SLog("1 scene_roots " + scene.name + " size " + roots.Length);
        // The roots iterated below are the ones fetched before this switch.
        if(roots.Length < 5)
        {
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("calvetix"));
        }
        scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        GD.SLog("scene_roots " + scene.name + " size "+ roots.Length);
        foreach (GameObject root in roots)
        {            
            // Passing true includes sources on inactive objects, so hidden sources are muted too.
            AudioSource[] audio_list = root.GetComponentsInChildren<AudioSource>(true);
            foreach (AudioSource audio in audio_list)
            {
                // Sets mute to the opposite of soundOn.
                if(soundOn == true)
                {
                    audio.mute = false;
                }
                else
                {
                    audio.mute = true;
                }
            }
        }
        if(soundOn == true)
            GD.SLog("Sound Mute ON");
        else
            GD.SLog("Sound Mute OFF");
    }

    public static void SetAudioSourceStop()
    {
        GameObject[] roots = GameObjectManager.GetRoots();
        if (roots.Length < 5)
        {
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("calvetix"));
        }
        foreach (GameObject root in roots)            
        {
            // Without the true flag, sources on inactive objects are skipped, and only sources
            // currently playing are stopped.
            AudioSource[] audio_list = root.GetComponentsInChildren<AudioSource>();
            foreach (AudioSource audio in audio_list)
            {
                if(audio.isPlaying)
                    audio.Stop();
            }
        }
        GD.SLog("Sound Volume OFF");
    }

    public static void SetMachineAudioSourceVolume(bool soundOn)
    {
        var userInfo = DmAppMgr.ins_.userInfo;
        // Sound Enabled disable not exec Sound Control Proc
        if (userInfo.SoundEnabled != 1)
            return;

        GameObject[] roots = GameObjectManager.GetRoots();
        if (roots.Length < 5)
        {
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("calvetix"));
        }
        foreach (GameObject root in roots)
        {            
            // A substring test that ignores case, so any root whose name contains "Game Unit"
            // qualifies.
            if (root.name.IndexOf("Game Unit", System.StringComparison.OrdinalIgnoreCase)  > -1)
            {
                AudioSource[] audio_list = root.GetComponentsInChildren<AudioSource>(true);
                foreach (AudioSource audio in audio_list)
                {
                    if (soundOn == true)
                    {
                        audio.mute = false;
                    }
                    else
                    {
                        audio.mute = true;
                    }
                }
            }
        }


        // Module UIs are muted separately from the scene roots.
        var list = DmGameMgr.ins_.gameModuleUIs;
        foreach (var item in list)
        {
            AudioSource[] audio_list = item.gameObject.GetComponentsInChildren<AudioSource>(true);
            foreach (AudioSource audio in audio_list)
            {
                if (soundOn == true)
                {
                    audio.mute = false;
                }
                else
                {
                    audio.mute = true;
                }
            }
        }
    }
}
