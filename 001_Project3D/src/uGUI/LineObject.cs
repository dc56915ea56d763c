/*
 * Connector image that switches between an off and an on sprite. Init stores both sprites and
 * sizes the image to the off sprite. Set also shows or hides the image, while Animation only swaps
 * the sprite and leaves visibility as it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
    public class LineObject : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Sprite OffImage;

        [SerializeField]
        private Sprite OnImage;

        public void Init(Sprite off, Sprite on)
        {
            OffImage = off;
            OnImage = on;
            image.sprite = off;
            image.SetNativeSize();
        }

        public void Set(bool show, bool value)
        {
            image.enabled = show;
            image.sprite = value ? OnImage:OffImage;
        }

        public void Animation(bool value)
        {
            image.sprite = value ? OnImage : OffImage;
        }
    }
}
