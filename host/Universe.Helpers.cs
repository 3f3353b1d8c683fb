// The universe scene's engine-side helpers, as its scene file holds them: the tutorial triggers
// (TriggerManager), the music (BGMManager, a child per BgmTag), and the parts SceneLoader switches on one
// a frame: the error log (OutLog, url from the settings) and the saved star layout (SceneBehaviour).
using System;
using TorleVan.Trigger;
using UnityEngine;

namespace Host
{
    public static partial class Universe
    {
        static partial void Helpers()
        {
            // The chase camera's target is set by the battle at run time; filled with a blank child of the
            // main camera itself, the camera would chase itself and fight the orbit camera.
            UnityEngine.StandIn.Engine.LeftEmpty.Add("SU_CameraFollow.Target");
            Make("TriggerManager", null, typeof(TriggerManager));
            GameObject bgm = Make("BGMManager", null, typeof(BGMManager));
            foreach (string tag in Enum.GetNames(typeof(BGMManager.BgmTag)))
            {
                if (tag == "None") continue;
                AudioSource src = Make(tag, bgm, typeof(AudioSource)).GetComponent<AudioSource>();
                src.clip = Resources.Load<AudioClip>(tag);
                AudioAdapter music = src.gameObject.AddComponent<AudioAdapter>();
                music.audioSrc = src;
                music.isMusic = true;
                music.fadeInTime = music.fadeOutTime = 1f;
            }

            GameObject log = Make("OutLog", null, typeof(OutLog));
            log.GetComponent<OutLog>().url = App.settings.logUrl;
            GameObject[] parts = { log, Make("SceneBehaviour", null, typeof(SceneBehaviour)) };
            foreach (GameObject part in parts) part.SetActive(false);
            Make("SceneLoader", null, typeof(SceneLoader)).GetComponent<SceneLoader>().gameComponents = parts;
        }
    }
}
