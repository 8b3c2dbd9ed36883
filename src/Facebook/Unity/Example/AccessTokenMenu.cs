/*
 * Shows one button that asks the mobile SDK to refresh the current access token and passes the
 * outcome to HandleResult.
 */
using UnityEngine;
namespace Facebook.Unity.Example
{
    internal class AccessTokenMenu : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Refresh Access Token"))
            {
                FB.Mobile.RefreshCurrentAccessToken(this.HandleResult);
            }
        }
    }
}
