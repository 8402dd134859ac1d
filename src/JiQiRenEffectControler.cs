using UnityEngine;

/// <summary>
/// The robot's light effects.
/// </summary>
public class JiQiRenEffectControler : MonoBehaviour
{
    //停止并清除灯光特效
    public void ResetLightPS()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Stop();
            ps.Clear();
        }
    }
}
