using UnityEngine;

/// <summary>
/// The AR scene's one manager: gives the AR camera and resets every target.
/// </summary>
public class MainControlManager : MonoBehaviour
{
    private static MainControlManager m_instance;

    //ARCamera预制体里的摄像机
    public Camera ARCamera
    {
        get { return GameObject.Find("ARCamera").GetComponentInChildren<Camera>(); }
    }

    /// <summary>
    /// Made on first use in each AR scene; the old one goes with its scene.
    /// </summary>
    public static MainControlManager GetMainControlManager()
    {
        if (m_instance == null)
        {
            m_instance = new GameObject("MainControlManager").AddComponent<MainControlManager>();
        }
        return m_instance;
    }

    public void reSetAll()
    {
        foreach (MainManager main in FindObjectsOfType<MainManager>())
        {
            main.ResetGame();
        }
    }
}
