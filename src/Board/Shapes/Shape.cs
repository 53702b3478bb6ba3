/*
 * Handles a board piece that turns a quarter turn when clicked. It lifts while turning and fades
 * its shadow sprite, and it hands its mesh to board batching when it is at rest. OnClick leads to
 * StartRotating, which checks the cell, the game state, the shape type and the rotating flag
 * before it starts Rotation; the same rotating flag gates every new turn. FinishRotate re-adds the
 * mesh to the batch after a short wait, and only one such SetStatic coroutine runs at a time.
 * ShapeMesh keeps the mesh it started with so it can be put back, and ShapeTutorialAnimator pulses
 * a material value.
 */
using UnityEngine;
using System.Collections;
using Board.Shapes;

/// <summary>
/// A shape that must be linked to complete the level.
/// </summary>
/// 
public class Shape : AbstractShape
{
    public MeshFilter meshFilter;
    /// <summary>
    /// Set when a turn begins and cleared when Rotation ends or ApplyRotation runs, so clicks
    /// during a turn are ignored.
    /// </summary>
    private bool rotating = false;
    private AbstractCell cell;
    private WaitForSeconds delay;
    /// <summary>
    /// Handle of the running SetStatic coroutine, kept so a new one can cancel it.
    /// </summary>
    private Coroutine coroutineSetStatic;
    private SpriteRenderer spriteAO;

    void Awake()
    {
        delay = new WaitForSeconds(0.2f);
        RandomizeStraightFixed();
    }

    void Start()
    {
        cell = GetComponentInParent<AbstractCell>();
        spriteAO = GetComponentInChildren<SpriteRenderer>();
    }

    private void RandomizeStraightFixed()
    {
        if (ShapeType == ShapeTypeEnum.StraightFixed)
        {
            // The integer overload excludes the upper bound, so value is 0 to 3, giving four
            // mirror variants; for example 2 flips x only and 3 flips both x and z.
            int value = Random.Range(0, 4);
            Vector3 scale = Vector3.one;

            switch (value)
            {
                case 3:
                    scale = new Vector3(-1, 1, -1);
                    break;
                case 2:
                    scale = new Vector3(-1, 1, 1);
                    break;
                case 1:
                    scale = new Vector3(1, 1, -1);
                    break;
                case 0:
                    scale = new Vector3(1, 1, 1);
                    break;
            }

            meshFilter.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Enabling waits the cached 0.2 s before adding to the batch; disabling calls RotateShapeMesh
    /// at once, with no wait.
    /// </summary>
    private IEnumerator SetStatic(bool enable)
    {
        if (enable)
        {
            yield return delay;

            if (BoardManager.Instance.boardBatching != null)
            {
                BoardManager.Instance.boardBatching.AddToBatch(meshFilter.gameObject);
            }
        }
        else
        {
            if (BoardManager.Instance.boardBatching != null)
            {
                BoardManager.Instance.boardBatching.RotateShapeMesh(meshFilter.gameObject);
            }
        }

        yield return null;
    }

    public void StartRotate()
    {
        rotating = true;
    }

    public void ApplyRotation()
    {
        rotating = false;
    }

    /// <summary>
    /// Clears the flag, raises the finish event, then queues the delayed add to the batch.
    /// </summary>
    public void FinishRotate()
    {
        ApplyRotation();
        FireRotateFinishEvent();
        StartSetStaticCoroutine(SetStatic(true));
    }

    private void StartSetStaticCoroutine(IEnumerator coroutine)
    {
        // Stopping the old coroutine first means a pending add from an earlier turn cannot fire
        // during a new one.
        if (coroutineSetStatic != null)
        {
            StopCoroutine(coroutineSetStatic);
        }

        coroutineSetStatic = StartCoroutine(coroutine);
    }

    private void FireRotateFinishEvent()
    {
        FinishRotateEvent(this);
    }

    public void StartRotating()
    {
        // Turns only happen on cells whose link type is Free and while the game is running.
        if (cell.LinkType != LinkTypeEnum.Free)
        {
            return;
        }

        if (!GameManager.Instance.gameRunning)
        {
            return;
        }

        // The three fixed types never turn, and a turn already in progress blocks a second one.
        if (ShapeType != ShapeTypeEnum.StraightFixed && ShapeType != ShapeTypeEnum.CornerFixed && ShapeType != ShapeTypeEnum.TeeFixed && rotating == false)
        {
            // Cancels any pending add to the batch and passes the mesh to RotateShapeMesh before
            // the animation starts.
            StartSetStaticCoroutine(SetStatic(false));
            StartRotateEvent(this);
            StartCoroutine(Rotation());
            rotating = true;
        }
    }

    public void OnClick()
    {
        if (rotating == false)
        {
            // The power action is triggered even when StartRotating then refuses the turn.
            if (PowerManager.Instance != null)
                PowerManager.Instance.Action();

            StartRotating();
        }
    }

    protected IEnumerator Rotation()
    {
        float duration = Style.Instance.style.rotationDuration;
        float elapsed = 0f;
        Vector3 rotation = transform.localEulerAngles;
        float prevRotationProgress = 0f;
        Vector3 displacement = transform.localPosition;
        float prevDisplacement = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            // Clamping makes the last frame evaluate the curves at exactly 1, so the full curve
            // end value is reached.
            if (elapsed > duration)
                elapsed = duration;

            float rotProgress = Style.Instance.style.rotationCurve.Evaluate(Mathf.Clamp01(elapsed / duration)) * 90f;

            // Only the change since the last frame is added, so the total turn is 90 times the
            // curve's rise; curve samples 0, 0.3, 1 add 27 then 63 degrees.
            rotation.y += rotProgress - prevRotationProgress;
            transform.localEulerAngles = rotation;

            float displacementProgress = Style.Instance.style.liftCurve.Evaluate(Mathf.Clamp01(elapsed / duration)) * Style.Instance.style.liftHeight;

            displacement.y += displacementProgress - prevDisplacement;
            transform.localPosition = displacement;

            Vector3 aoPosition = spriteAO.transform.position;
            // Moves the shadow sprite down by the same amount the piece rose this frame,
            // cancelling the lift for the sprite.
            aoPosition.y -= displacementProgress - prevDisplacement;
            spriteAO.transform.position = aoPosition;

            Color spriteAOColor = spriteAO.color;
            spriteAOColor.a = Style.Instance.style.AOAlphaCurve.Evaluate(Mathf.Clamp01(elapsed / duration));
            spriteAO.color = spriteAOColor;

            prevRotationProgress = rotProgress;
            prevDisplacement = displacementProgress;

            yield return null;
        }

        rotating = false;
        FinishRotateEvent(this);
    }
}

namespace Board.Shapes
{
    /// <summary>
    /// Keeps the shared mesh found in Awake so that RestoreOriginalMesh can undo any later
    /// sharedMesh assignment.
    /// </summary>
    public class ShapeMesh : MonoBehaviour
    {
        private Mesh mesh;

        [System.NonSerialized]
        public MeshFilter meshFilter;
        [System.NonSerialized]
        public MeshRenderer meshRenderer;

        void Awake()
        {
            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();
            mesh = meshFilter.sharedMesh;
        }

        public void RestoreOriginalMesh()
        {
            meshFilter.sharedMesh = mesh;
        }
    }

    public class ShapeTutorialAnimator : MonoBehaviour
    {
        private IEnumerator tutorialAnim;
        /// <summary>
        /// Checked only at the end of a cycle, so StopPulseAnimation lets the current pulse finish.
        /// </summary>
        private bool continuePulse = true;

        public void StartPulseAnimation()
        {
            StopOldAndStartNew();
        }

        public void StopPulseAnimation()
        {
            continuePulse = false;
        }

        /// <summary>
        /// Ends the pulse mid-cycle and sets the attenuation back to 0.95.
        /// </summary>
        public void StopImmediatelyPulseAnimation()
        {
            continuePulse = false;

            Material mat = GetComponent<MeshRenderer>().material;
            mat.SetFloat("_LightAttenuation", .95f);

            if (tutorialAnim != null)
            {
                StopCoroutine(tutorialAnim);
            }
        }

        protected void StopOldAndStartNew()
        {
            if (tutorialAnim != null)
            {
                // Back at rest, so the new pulse does not take a mid-pulse value as its base.
                StopImmediatelyPulseAnimation();
            }

            continuePulse = true;
            tutorialAnim = PulseAnim();
            StartCoroutine(tutorialAnim);
        }

        protected IEnumerator PulseAnim()
        {
            Material mat = GetComponent<MeshRenderer>().material;
            // The pulse scales whatever value the material holds at start, so starting mid-pulse
            // would compound.
            float startLightAtten = mat.GetFloat("_LightAttenuation");

            float progress = 0f;
            // The time of the curve's last key gives the cycle length.
            float duration = Style.Instance.style.tutorialPulseCurve.keys[Style.Instance.style.tutorialPulseCurve.keys.Length - 1].time;

            while (progress < duration)
            {
                progress += Time.smoothDeltaTime;
                float animValue = Style.Instance.style.tutorialPulseCurve.Evaluate(progress / duration);
                mat.SetFloat("_LightAttenuation", startLightAtten * animValue);

                // After each full cycle, the pulse either stops or waits 2 s and repeats from
                // zero.
                if (progress >= duration)
                {
                    if (!continuePulse)
                        yield break;

                    progress = 0f;
                    yield return new WaitForSeconds(2f);
                }

                yield return null;
            }
        }
    }
}
