/*
 * Passes platform login success and failure callbacks, with their string arguments, on to the
 * assigned LoginScreen_View; Start only logs an error when none is set.
 */
using UnityEngine;

public class GoogleServiceHandle : MonoBehaviour {

    public LoginScreen_View login;

    public void GooglePlayLoginSuccessCallBack(string userIDandName)
    {
        login.GooglePlayLoginSuccessCallBack(userIDandName);
    }

    public void GooglePlayLoginFailedCallBack(string erroCode)
    {
        login.GooglePlayLoginFailedCallBack(erroCode);
    }

	void Start () {
	    if (login == null)
        {
            Debug.LogError("No Set LoginScreen_View");
        }
	}
}
