/*
 * Sells refills for a grabbable bottle. It records its spawn pose on Start, and Refill releases
 * the held object, then, if the player has enough coins, teleports the bottle back, charges the
 * cost, fills the liquid level to 1 and raises onRefill.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class Bottle : GrabbableObject
{
    public int cost;
    public TMP_Text costText;

    private LiquidVolumeAnimator liquidVolumeAnimator;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Rigidbody rb;
    [SerializeField] private UnityEvent onRefill;

    private void Start()
    {
        liquidVolumeAnimator = gameObject.GetComponentInChildren<LiquidVolumeAnimator>();
        rb = GetComponent<Rigidbody>();
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        if (costText != null)
            costText.text = cost.ToString();
    }

    public void Refill()
    {
        // Is too full to refill
        if (liquidVolumeAnimator.level > 0.8f) return;

        // Runs before the coin check, so the bottle is dropped even when the refill is then
        // refused.
        HandleObjects.instance.RemoveGrabbedObject();

        SessionManager sessionManager = SessionManager.instance;
        // With 5 coins and cost 3, the balance becomes 2 and the level 1; with 2 coins nothing
        // else changes.
        if (sessionManager.CoinAmount >= cost)
        {
            ResetPosition();
            sessionManager.CoinAmount -= cost;
            liquidVolumeAnimator.level = 1;
            onRefill?.Invoke();
        }
    }

    public void ResetBottle()
    {
        ResetPosition();
        liquidVolumeAnimator.level = 1;
    }

    private void ResetPosition()
    {
        // Clearing both velocities stops the bottle from carrying motion out of the teleport.
        rb.angularVelocity = Vector3.zero;
        rb.linearVelocity = Vector3.zero;
        transform.position = initialPosition;
        transform.rotation = initialRotation;
    }
}
