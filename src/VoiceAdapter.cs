/*
 * At start, picks a random voice clip into the AudioAdapter's source and plays it.
 */
using System;
using UnityEngine;

public class VoiceAdapter : MonoBehaviour
{
    private AudioAdapter adapter;
    public AudioClip[] voiceClip;
    // Use this for initialization
    void Awake()
    {
        adapter = GetComponent<AudioAdapter>();
    }

    void Start()
    {
        refreshVoice();
        adapter.playAudio(false);
    }

    private void refreshVoice()
    {
        if (voiceClip == null || voiceClip.Length == 0)
            return;
        // Random.Range on ints excludes the upper bound, giving indices 0 to Length-1.
        adapter.audioSrc.clip = voiceClip[UnityEngine.Random.Range(0, voiceClip.Length)];
    }
}
