using UnityEngine;

/// <summary>
/// Keeps its target's model hidden until the page is cut, then moves it where MainManager asks:
/// onto the page, onto the screen in front of the AR camera, or away.
/// </summary>
public class ModelManager : MonoBehaviour
{
    private ModelAnimatorAndClipController m_model;
    //模型在目标下的根节点及其初始位置
    private Transform m_modelRoot;
    private Vector3 m_localPosition;
    private Quaternion m_localRotation;
    private Vector3 m_localScale;

    void Awake()
    {
        m_model = GetComponentInChildren<ModelAnimatorAndClipController>(true);
        m_modelRoot = m_model.transform;
        while (m_modelRoot.parent != transform)
        {
            m_modelRoot = m_modelRoot.parent;
        }
        m_localPosition = m_modelRoot.localPosition;
        m_localRotation = m_modelRoot.localRotation;
        m_localScale = m_modelRoot.localScale;
        m_modelRoot.gameObject.SetActive(false);
    }

    public void SetModelTexture(Texture texture)
    {
        foreach (Renderer renderer in m_modelRoot.GetComponentsInChildren<Renderer>(true))
        {
            renderer.material.mainTexture = texture;
        }
    }

    /// <summary>
    /// Puts the model on its page. A newly coloured model becomes the current model and plays its
    /// intro.
    /// </summary>
    public void ModelInTarget(bool isNew)
    {
        BackToTarget();
        m_modelRoot.gameObject.SetActive(true);
        m_model.ModelWillInTarget();
        if (isNew)
        {
            ControllerUtil.currentModel = m_model;
            m_model.PlayStandClip();
        }
    }

    /// <summary>
    /// Hangs the model under the AR camera where it stands now, so it stays in view.
    /// </summary>
    public void ModelInScreen()
    {
        Vector3 position = m_modelRoot.position;
        Quaternion rotation = m_modelRoot.rotation;
        Vector3 scale = m_modelRoot.lossyScale;

        m_modelRoot.parent = MainControlManager.GetMainControlManager().ARCamera.transform;
        m_modelRoot.position = position;
        m_modelRoot.rotation = rotation;
        m_modelRoot.localScale = scale;
        m_model.ModelWillInScreen();
    }

    public void ModelRemove()
    {
        m_modelRoot.gameObject.SetActive(false);
        BackToTarget();
        m_model.ModelWillRemove();
        ClearCurrentModel();
    }

    //场景销毁时不再留下已销毁的当前模型
    void OnDestroy()
    {
        ClearCurrentModel();
    }

    void ClearCurrentModel()
    {
        if (ControllerUtil.currentModel == (UIButtonClickInterface)m_model)
        {
            ControllerUtil.currentModel = null;
        }
    }

    void BackToTarget()
    {
        m_modelRoot.parent = transform;
        m_modelRoot.localPosition = m_localPosition;
        m_modelRoot.localRotation = m_localRotation;
        m_modelRoot.localScale = m_localScale;
    }
}
