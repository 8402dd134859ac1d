using UnityEngine;
using UnityEngine.UI;

public enum ToastEvent
{
    ToastEnd
}

/// <summary>
/// A short message on screen: a GameObject named Toast with a Text, gone after the given seconds
/// of game time. A second Show replaces the message and its time; every callback given while it
/// showed hears ToastEnd when it goes.
/// </summary>
public class Toast : MonoBehaviour
{
    private static Toast m_current;
    private System.Action<ToastEvent> m_callback;
    private float m_endTime;

    public static void Show(string text, float seconds = 2, System.Action<ToastEvent> callback = null)
    {
        if (m_current == null)
        {
            GameObject go = new GameObject("Toast");
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas)
            {
                go.transform.parent = canvas.transform;
            }
            go.AddComponent<Text>();
            m_current = go.AddComponent<Toast>();
        }
        m_current.GetComponent<Text>().text = text;
        m_current.m_endTime = Time.time + seconds;
        m_current.m_callback += callback;
    }

    void Update()
    {
        if (Time.time >= m_endTime)
        {
            Destroy(gameObject);
            m_current = null;
            if (m_callback != null)
            {
                m_callback(ToastEvent.ToastEnd);
            }
        }
    }
}
