using UnityEngine;

/// <summary>
/// Holds the haptic feedback setup; the game vibrates through MMVibrationManager directly.
/// </summary>
public class HapticFeedback : MonoBehaviour
{
}
