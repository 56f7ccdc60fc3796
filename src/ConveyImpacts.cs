/*
 * Forwards each collision this object receives to the assigned GhostPhysics.
 */
using UnityEngine;

public class ConveyImpacts : MonoBehaviour
{
    public GhostPhysics _physics;

    private void OnCollisionEnter(Collision collision) => _physics.SendCollision(collision);

}
