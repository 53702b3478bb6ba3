using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A sprite button tapped through its collider. A press shows the pressed sprite (child 0) and
    /// shrinks the button a little; the release fades the pressed sprite out and restores the size.
    /// </summary>
    public class Button3D : MonoBehaviour, IControl
    {
        public SpriteRenderer normalRenderer;
        public SpriteRenderer pressedRenderer;
        public bool clickable = true;

        private const float pressedScale = 0.92f;
        private const float releaseDuration = 0.2f;
        private Vector3 stockScale;
        private IEnumerator pressAnimation;

        public virtual void Awake()
        {
            if (normalRenderer == null)
                normalRenderer = GetComponent<SpriteRenderer>();
            if (pressedRenderer == null)
                pressedRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();

            // The pressed sprite stays hidden until a press.
            pressedRenderer.color = Style.Instance.transparent;
            stockScale = transform.localScale;
        }

        protected virtual void OnMouseDown()
        {
            TerminateAnimation();
            pressedRenderer.color = Style.Instance.style.button3DNormal;
            transform.localScale = stockScale * pressedScale;
        }

        protected virtual void OnMouseUp()
        {
            TerminateAnimation();
            pressAnimation = Release();
            StartCoroutine(pressAnimation);
        }

        protected virtual void OnMouseUpAsButton()
        {
        }

        /// <summary>
        /// Stops the release animation and puts the button back to its size. The pressed sprite
        /// keeps its current colour.
        /// </summary>
        public void TerminateAnimation()
        {
            if (pressAnimation != null)
                StopCoroutine(pressAnimation);

            pressAnimation = null;
            transform.localScale = stockScale;
        }

        private IEnumerator Release()
        {
            Color from = pressedRenderer.color;
            float progress = 0f;
            while (progress < 1f)
            {
                progress += Time.deltaTime / releaseDuration;
                pressedRenderer.color = Color.Lerp(from, Style.Instance.transparent, progress);
                transform.localScale = Vector3.Lerp(stockScale * pressedScale, stockScale, progress);
                yield return null;
            }
        }
    }
}
