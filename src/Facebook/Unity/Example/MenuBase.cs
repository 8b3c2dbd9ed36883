using UnityEngine;
namespace Facebook.Unity.Example
{
    /// <summary>
    /// A menu drawn with the immediate-mode GUI: OnGUI draws the menu's buttons every frame.
    /// </summary>
    internal abstract class MenuBase : MonoBehaviour
    {
        public string Status { get; protected set; } = "Ready";

        protected abstract void GetGui();

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                this.Status = "Null Response";
                LogView.AddLog(this.Status);
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                this.Status = "Error - Check log for details";
                LogView.AddLog("Error Response:\n" + result.Error);
            }
            else if (result.Cancelled)
            {
                this.Status = "Cancelled - Check log for details";
                LogView.AddLog("Cancelled Response:\n" + result.RawResult);
            }
            else
            {
                this.Status = "Success - Check log for details";
                LogView.AddLog("Success Response:\n" + result.RawResult);
            }
        }

        protected void OnGUI()
        {
            this.GetGui();
        }
    }
}
