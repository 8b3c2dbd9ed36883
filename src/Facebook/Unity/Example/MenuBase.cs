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
            bool failed = !string.IsNullOrEmpty(result.Error);
            this.Status = failed ? "Call failed" : "Call succeeded";
            LogView.AddLog(failed ? result.Error : result.RawResult);
        }

        protected void OnGUI()
        {
            this.GetGui();
        }
    }
}
