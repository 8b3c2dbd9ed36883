using UnityEngine;

/// <summary>
/// The component that GameManager's _hapticFeedback field holds; the game calls nothing on it and vibrates through MMVibrationManager.
/// </summary>
public class HapticFeedback : MonoBehaviour
{
}
