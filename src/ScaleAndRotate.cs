/**
 * Description:旋转和缩放
 */
using UnityEngine;

public class ScaleAndRotate : MonoBehaviour {

    /// <summary>
    /// When true, every scale change is also passed to a ModelScaleEvent on this object or a child,
    /// which must then exist.
    /// </summary>
    public bool isChangeChildren = false;

    private Touch oldTouch1;  //上次触摸点1(手指1)
    private Touch oldTouch2;  //上次触摸点2(手指2)

    private Transform m_transform;

    /// <summary>
    /// Pixels of pinch distance per unit of scale change: a 50 px spread with 500 gives a factor of
    /// 1.1.
    /// </summary>
    [Range(0, 1000)]
    public float ScaleRatio = 500f;

    /// <summary>
    /// These bound m_scale, the product of factors since the last ResetScale, not localScale
    /// itself.
    /// </summary>
    public float MinScale = 0.3f;

    public float MaxScale = 2;

    /// <summary>
    /// Divisor for drag rotation, so smaller values turn faster: a 5 px drag at 0.1 rotates 50
    /// degrees about local Y, opposite in sign to the drag.
    /// </summary>
    [Range(0,1)]
    public float RotateRatio = 0.1f;

    float m_scale = 1;
    // Use this for initialization
    void Start()
    {
        m_transform = gameObject.transform;
    }

    void OnEnable()
    {
        ResetScale();
    }

    // Update is called once per frame
    void Update()
    {
        #region Touch Scale And Rotate Logic

        if (Input.touchCount <= 0) //没有触摸则return  
        {
            return;
        }
        else if (Input.touchCount == 1)
        {
            Touch newTouch1 = Input.GetTouch(0);

            Vector2 DeltaPos = newTouch1.deltaPosition / RotateRatio;

            m_transform.Rotate(Vector3.down * DeltaPos.x, Space.Self);

        }
        else //两个或两个以上触摸则做缩放判断  
        {
            Touch newTouch1 = Input.GetTouch(0);
            Touch newTouch2 = Input.GetTouch(1);

            //第2点刚开始接触屏幕, 只记录，不做处理  
            if (newTouch2.phase == TouchPhase.Began)
            {
    
                // Both touches are saved on the second finger's first frame, so the next frame
                // measures the pinch from there and not from stale touches.
                oldTouch2 = newTouch2;
                oldTouch1 = newTouch1;
                return;
            }

            //计算老的两点距离和新的两点间距离，变大说明是放大操作，变小说明是缩小操作  
            float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

            //两个距离之差，为正表示放大手势， 为负表示缩小手势  
            float offset = newDistance - oldDistance;


            //放大缩小因子不能够太大，所以除以一个系数ScaleRatio（你可以调整该系数来调整efficient）  
            float Factor = offset / ScaleRatio + 1;

            SetModelScale(Factor);

            //记住最新的触摸点，下次使用  
            oldTouch1 = newTouch1;
            oldTouch2 = newTouch2;

        }
        #endregion

    }

    public void SetModelScale(float scaleFactor)
    {
        //限制最大和最小缩小
        float newScale = scaleFactor * m_scale;
        // Clamping rescales the factor so m_scale lands exactly on the bound: m_scale 1.8 with
        // factor 1.25 gives 2.25, so the factor becomes 2*1.25/2.25, about 1.11, and m_scale ends
        // at 2.
        if (newScale <= MinScale)
        {
            scaleFactor = MinScale * scaleFactor / newScale;
        }
        else if (newScale >= MaxScale)
        {
            scaleFactor = MaxScale  * scaleFactor / newScale;
        }
        m_scale = m_scale * scaleFactor;


        // Multiplies the current localScale, so the change is relative to the model's present
        // size.
        Vector3 ScaleVector = m_transform.localScale;
        m_transform.localScale = new Vector3(ScaleVector.x * scaleFactor, ScaleVector.y * scaleFactor, ScaleVector.z * scaleFactor);
        if (isChangeChildren)
        {
            gameObject.GetComponentInChildren <ModelScaleEvent>().ModelScaleChanged(scaleFactor);
        }
    }

    public void ResetScale()
    {
        // Only the tracked factor returns to 1; localScale is left as it is.
        m_scale = 1f;

    }

    public float GetScale()
    {
        return m_scale;
    }
}
