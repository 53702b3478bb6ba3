/*
 * Fades a sprite or text mesh in or out while sliding it vertically, using the alpha and position
 * captured in Awake as its resting values. Show and Hide stop any running fade and start one
 * coroutine that interpolates colour and position along the show or hide curve from the shared
 * style. Show turns the renderer on before fading, and Hide turns it off only after the fade
 * finishes. Both calls do nothing while the object is inactive in the hierarchy.
 */
using System.Collections;
using VoxelBusters.DesignPatterns;
using UnityEngine;

public class AnimatableObject : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private TextMesh textMesh;
    /// <summary>
    /// Alpha that a fade-in returns to; when both components exist, the sprite's alpha is used.
    /// </summary>
    private float originalAlpha;
    private Vector3 originalPos;

    private void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer != null)
        {
            originalAlpha = spriteRenderer.color.a;
        }
        else if (textMesh != null)
        {
            originalAlpha = textMesh.color.a;
        }

        // Resting position: a show slides up from 0.5 below it, and a hide slides to 0.5 above it.
        originalPos = transform.position;
    }

    public void Hide()
    {
        if (gameObject.activeInHierarchy)
        {
            // A show or hide still running is stopped, so the two fades do not fight.
            StopAllCoroutines();
            StartCoroutine(MakeVisible(false));
        }
    }

    public void Show()
    {
        if (gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(MakeVisible(true));
        }
    }

    /// <summary>
    /// Only a sprite is affected: its alpha becomes zero while its RGB is kept; a text mesh is left
    /// unchanged.
    /// </summary>
    public void InitBeforeShow()
    {
        if (spriteRenderer != null)
        {
            Color color = spriteRenderer.color;
            color.a = 0;
            spriteRenderer.color = color;
        }
    }

    private IEnumerator MakeVisible(bool visible)
    {
        if (visible)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = true;
            }
            if (textMesh != null)
            {
                textMesh.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        float time = 0;
        float duration = 0.8f;
        float newAlpha = visible ? originalAlpha : 0;
        AnimationCurve curve = visible ? Style.Instance.style.showCurve : Style.Instance.style.hideCurve;

        Color colorOld = Color.black;
        Color color = Color.black;
        // Only y is animated; x and z stay where the object is when the fade starts.
        Vector3 positionStart = transform.position;
        Vector3 positionFinish = transform.position;

        if (visible)
        {
            // Example: with originalPos.y = 2, a show moves from y 1.5 to 2, and a hide moves from
            // the current y to 2.5.
            positionStart.y = originalPos.y - 0.5f;
            positionFinish.y = originalPos.y;
        }
        else
        {
            positionFinish.y = originalPos.y + 0.5f;
        }

        if (spriteRenderer != null)
        {
            color = spriteRenderer.color;
            var transparent = color;
            transparent.a = 0;
            newAlpha = visible ? originalAlpha : 0;
            // A sprite fade-in always starts from fully transparent, whatever its current alpha; a
            // fade-out starts from its current colour.
            colorOld = visible ? transparent : spriteRenderer.color;
            color.a = visible ? newAlpha : 0;
        }
        else if (textMesh != null)
        {
            // A text fade starts from the text's current colour and ends at newAlpha with the same
            // RGB.
            colorOld = textMesh.color;
            color = textMesh.color;
            color.a = newAlpha;
            var transparent = color;
            transparent.a = 0;
        }

        float value = 0;
        // The loop ends only when the curve returns 1 or more, so the curve's end value decides
        // when it stops; Color.Lerp and Vector3.Lerp clamp t to 0..1.
        while (value < 1)
        {
            time += Time.smoothDeltaTime;
            value = curve.Evaluate(time / duration);
            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.Lerp(colorOld, color, value);
            }
            if (textMesh != null)
            {
                textMesh.color = Color.Lerp(colorOld, color, value);
            }
            transform.position = Vector3.Lerp(positionStart, positionFinish, value);
            yield return null;
        }
        // Skipped when Show interrupts the hide through StopAllCoroutines, so the renderer stays
        // on.
        if (!visible)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = false;
            }
            if (textMesh != null)
            {
                textMesh.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }
}
