using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public enum ToastEvent
{
    ToastEnd
}

/// <summary>
/// A short message on screen: a GameObject named Toast with a Text, gone after the given seconds
/// of game time, when the callback hears ToastEnd. A new Show ends the one showing.
/// </summary>
public class Toast : MonoBehaviour
{
    private static Toast m_current;
    private System.Action<ToastEvent> m_callback;

    public static void Show(string text, float seconds = 2, System.Action<ToastEvent> callback = null)
    {
        if (m_current != null)
        {
            m_current.End();
        }

        GameObject go = new GameObject("Toast");
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas)
        {
            go.transform.parent = canvas.transform;
        }
        go.AddComponent<Text>().text = text;
        m_current = go.AddComponent<Toast>();
        m_current.m_callback = callback;
        m_current.StartCoroutine(m_current.WaitEnd(seconds));
    }

    IEnumerator WaitEnd(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        End();
    }

    void End()
    {
        if (m_current == this)
        {
            m_current = null;
        }
        Destroy(gameObject);

        System.Action<ToastEvent> callback = m_callback;
        m_callback = null;
        if (callback != null)
        {
            callback(ToastEvent.ToastEnd);
        }
    }
}
