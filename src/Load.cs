/*
 * Sets the localization language from a non-empty saved preference, falling back to the system
 * language, then asynchronously loads loginC for "AR" and login for anything else.
 */
using System;
using UnityEngine;
using TorleVan;
using TorleVan.Utils;

public class Load : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // A saved key that holds an empty string still falls back to the system language.
        if (PlayerPrefs.HasKey(GameSetting.LANG) && !String.IsNullOrEmpty(PlayerPrefs.GetString(GameSetting.LANG)))
        {
            Localization.language = PlayerPrefs.GetString(GameSetting.LANG);
        }
        else
        {
            Localization.language = GameComponent.getSystemLanguage();
        }
        if (Localization.language == "AR")
        {
            Application.LoadLevelAsync("loginC");
        }
        else
        {
            Application.LoadLevelAsync("login");
        }
        
    }
}
