/*
 * Rocks every bottle, the mug and any extra bodies sideways while the session is Playing. A
 * self-restarting coroutine waits a random time, then AdjustOscillationTiming steps a small state
 * machine between idle, left and right. FixedUpdate applies the current push on each physics step.
 * The body list is fixed at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Oscillation : MonoBehaviour
{
    public List<Rigidbody> additionalRigidbodies = new List<Rigidbody>();

    private List<Rigidbody> rigidbodies = new List<Rigidbody>();
    public float oscillationAmplitude = 0.1f;
    private float randomFactor = 0.1f;

    private int oscillationDirection = 0;
    private int previousOscillationDirection = 0;

    private float rightTime = 0f;
    private float leftTime = 0f;

    // Start is called before the first frame update
    void Start()
    {
        // SessionManager.instance, its bottles and its mug must be set before this Start runs, and
        // each Bottle needs a Rigidbody.
        foreach (Bottle bottle in SessionManager.instance.bottles)
        {
            rigidbodies.Add(bottle.GetComponent<Rigidbody>());
        }

        rigidbodies.Add(SessionManager.instance.mug.GetComponent<Rigidbody>());

        foreach (Rigidbody r in additionalRigidbodies)
        {
            rigidbodies.Add(r);
        }

        AdjustOscillationTiming();

        StopCoroutine("Oscillate");
        StartCoroutine("Oscillate");
    }

    /// <summary>
    /// The coroutine restarts itself by name instead of looping, so StopCoroutine("Oscillate") can
    /// end the chain. Outside Playing it checks again every 5 seconds.
    /// </summary>
    IEnumerator Oscillate()
    {
        if (SessionManager.instance.GameState != GameStates.Playing)
        {
            yield return new WaitForSeconds(5);
            StartCoroutine("Oscillate");
            yield break;
        }

        yield return new WaitForSeconds(randomFactor);
        AdjustOscillationTiming();
        StartCoroutine("Oscillate");
    }

    public void OscillateLeft()
    {
        foreach (Rigidbody r in rigidbodies)
        {
            // VelocityChange adds oscillationAmplitude to the velocity on every physics step
            // regardless of mass, so a push keeps building speed for as long as it lasts.
            r.AddForce(Vector3.left * oscillationAmplitude, ForceMode.VelocityChange);
        }
    }

    public void OscillateRight()
    {
        foreach (Rigidbody r in rigidbodies)
        {
            r.AddForce(Vector3.right * oscillationAmplitude, ForceMode.VelocityChange);
        }
    }

    void FixedUpdate()
    {
        if (SessionManager.instance.GameState != GameStates.Playing) return;

        if (oscillationDirection == 1)
        {
            OscillateRight();
        }
        if (oscillationDirection == 2)
        {
            OscillateLeft();
        }
    }

    private void AdjustOscillationTiming()
    {
        // Each push is followed by an idle spell of the same length, because randomFactor is kept.
        // Pushes alternate sides. The first call only picks a side and a 2 to 5 s wait, and the
        // first push then goes the other way.
        if (oscillationDirection != 0)
        {
            oscillationDirection = 0;
        }
        else if (previousOscillationDirection == 0)
        {
            randomFactor = Random.Range(2f, 5f);
            int dir = Random.Range(1, 3);
            previousOscillationDirection = dir;
        }
        else if (previousOscillationDirection == 1)
        {
            // The gap between total right and left push time, clamped to [-1, 3], lengthens the
            // next push. With rightTime 6 and leftTime 3, a roll of 2.5 gives 5.5 s, and leftTime
            // becomes 8.5.
            float divide = Mathf.Clamp(rightTime - leftTime, -1, 3);
            randomFactor = Random.Range(2f, 5f) + divide;
            leftTime += randomFactor;
            oscillationDirection = 2;
            previousOscillationDirection = 2;
        }
        else if (previousOscillationDirection == 2)
        {
            float divide = Mathf.Clamp(leftTime - rightTime, -1, 3);
            randomFactor = Random.Range(2f, 5f) + divide;
            rightTime += randomFactor;
            oscillationDirection = 1;
            previousOscillationDirection = 1;
        }
    }
}
