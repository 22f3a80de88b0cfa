using UnityEngine;

/// <summary>
/// This component enables light probes on all renderer children - this is required to have the renderer use the light probe tetrahedrons to influence dynamic objects!
/// </summary>
public class AutoEnableLightProbes : MonoBehaviour
{
    void OnEnable()
    {
        bool enableProbes = (LightmapSettings.lightProbes != null);

        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].lightProbeUsage = enableProbes ? UnityEngine.Rendering.LightProbeUsage.BlendProbes : UnityEngine.Rendering.LightProbeUsage.Off;
        }
    }
}
