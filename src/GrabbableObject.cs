/*
 * Per-object drag settings: four gaps that HandleObjects keeps from bounds surfaces, and a
 * snapBack flag that is true while the object is inside a trigger tagged SnapperBackker and is
 * read on drop.
 */
using UnityEngine;

public class GrabbableObject : MonoBehaviour
{
    public float hitTopThreshold = 0.2f;
    public float hitBottomThreshold = 0.2f;
    public float hitLeftThreshold = 0.2f;
    public float hitRightThreshold = 0.2f;

    public bool snapBack;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("SnapperBackker"))
        {
            snapBack = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("SnapperBackker"))
        {
            snapBack = false;
        }
    }
}
