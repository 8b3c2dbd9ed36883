// Stand-in for the MagneticScrollView asset's paged scroll view: one page selected at a time, and a
// change of page raises onSelectionChange.
using UnityEngine;
using UnityEngine.Events;

namespace MagneticScrollView
{
    public class MagneticScrollRect : MonoBehaviour
    {
        public UnityEvent onSelectionChange = new UnityEvent();

        public int CurrentSelectedIndex { get; private set; }

        public void ScrollTo(int index)
        {
            if (index != CurrentSelectedIndex)
            {
                CurrentSelectedIndex = index;
                onSelectionChange.Invoke();
            }
        }
    }
}
