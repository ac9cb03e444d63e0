using UnityEngine;

/// <summary>
/// Blur behind glass (after Unity's command buffer sample). StormModifier swaps the camera it blurs
/// for; the rendering itself is the engine's.
/// </summary>
public class CommandBufferBlurRefraction : MonoBehaviour
{
    public Camera Cam { get; set; }
}
