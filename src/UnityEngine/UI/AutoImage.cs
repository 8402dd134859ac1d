/*
 * Swaps sprites on a set of Images once at start to suit the screen's aspect ratio. A ratio of 1.6
 * or more uses Image16x9 and a lower ratio uses Image4x3; for example, 1920x1080 gives 1.78, which
 * selects the 16x9 set.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class AutoImage : MonoBehaviour
    {

        public Image[] NeedAutoImage;
        public Sprite[] Image16x9;
        public Sprite[] Image4x3;
        float widthxheight;
        // Use this for initialization
        void Start()
        {

            widthxheight = (float)Screen.width / Screen.height;

            AutoImageChange(widthxheight);
        }


        private void AutoImageChange(float m_ratio)
        {
            if (m_ratio >= 1.6)
            {
                ChangeImageSprite(Image16x9);
            }
            else
            {
                ChangeImageSprite(Image4x3);
            }
        }

        void ChangeImageSprite(Sprite[] m_sprite)
        {
            for (int i = 0; i < NeedAutoImage.Length; i++)
            {
                // Sprites are matched by index, so each sprite array needs at least as many
                // entries as NeedAutoImage.
                NeedAutoImage[i].sprite = m_sprite[i];
            }
        }

    }
}
