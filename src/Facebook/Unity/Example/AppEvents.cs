/*
 * When its button is pressed, this logs an achievement-unlocked app event that carries a
 * description parameter and no value. It then adds a log line pointing to the analytics page for
 * this app's id.
 */
using UnityEngine;
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";

                string customEventName = "fb_mobile_achievement_unlocked";
                // Null sends the event with only its name and parameters and no numeric value.
                float? customEventValue = null;
                Dictionary<string, object> customEventParams = new Dictionary
                        <string, object>();
                customEventParams.Add(
                    "fb_description",
                    "Clicked 'Log AppEvent' button");
                FB.LogAppEvent(customEventName, customEventValue, customEventParams);

                LogView.AddLog(
                    "You may see results showing up at https://www.facebook.com/analytics/"
                    + FB.AppId);
            }
        }
    }
}
