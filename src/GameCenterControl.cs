using UnityEngine;

/// <summary>
/// The iOS Game Center counterpart of GooglePlayManager; this Android build calls nothing on it.
/// </summary>
public class GameCenterControl : MonoBehaviour
{
}
