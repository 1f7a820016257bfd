using UnityEngine;

/// <summary>
/// Marker component on the camera; a race enables it.
/// </summary>
public class CameraKey : MonoBehaviour {
}
