// Stand-in for the AppsFlyer attribution SDK: registering the install is logged.
using UnityEngine;

public static class AppsFlyer
{
    public static void RegisterAppFlyer()
    {
        Debug.Log("[AppsFlyer] RegisterAppFlyer()");
    }
}
