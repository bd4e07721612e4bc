using UnityEngine;

/// <summary>
/// Управление камерой (из zap.cs). CameraSetter только включает и выключает его через enabled.
/// </summary>
public class CameraControler : MonoBehaviour
{
}
