/*
 * Wraps the Facebook SDK calls the game makes: activating the app (initialising the SDK first if
 * it is not yet), a login asking only for the public profile with its result ignored, and a
 * level_start app event carrying the mode and level number.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FaceBookManager : MonoBehaviour
{
    /// <summary>
    /// The SDK must be initialised before the app can be activated.
    /// </summary>
    public void ActivateApp()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() => FB.ActivateApp());
        }
    }

    public void LogIn()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, (IResult result) => { });
    }

    public void LevelStart(int mode, int num)
    {
        Dictionary<string, object> levelParams = new Dictionary<string, object>();
        levelParams.Add("mode", mode);
        levelParams.Add("level", num);
        FB.LogAppEvent("level_start", null, levelParams);
    }
}
