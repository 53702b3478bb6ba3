/*
 * Each physics step casts a ray from the main camera through every touch, logs the touch count on
 * a hit and looks for an IControl on the hit object.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour
{
    public LayerMask touchInputMask;
    RaycastHit hit;
    private void FixedUpdate()
    {
        if (Input.touchCount > 0)
        {
            foreach (var item in Input.touches)
            {
                var touchPos = Camera.main.ScreenPointToRay(item.position);
                if (Physics.Raycast(touchPos, out hit, Mathf.Infinity))
                {
                    Debug.Log("Touches couunt: "+Input.touchCount);
                    IControl control = hit.collider.transform.gameObject.GetComponent<IControl>();
                    // A hit with no IControl returns, skipping any remaining touches this step.
                    if (control == null)
                    {
                        return;
                    }
                }
            }            
        }
    }
}
