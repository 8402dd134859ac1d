using UnityEngine;

/// <summary>
/// Keeps the model's particle effects in step with a pinch.
/// </summary>
public class ModelScaleEvent : MonoBehaviour
{
    public void ModelScaleChanged(float scaleFactor)
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.startSize = ps.startSize * scaleFactor;
        }
    }
}
