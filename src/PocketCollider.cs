/*
 * Keeps 99% of the velocity of any rigidbody that collides with this object, slightly damping it.
 */
using UnityEngine;

public class PocketCollider : MonoBehaviour {

    void OnCollisionEnter(Collision collision)  
    {
        Rigidbody rb = collision.transform.GetComponent<Rigidbody>();
        if(rb != null)  
        {
            rb.velocity = (rb.velocity * 0.99f);
        }
    }

}
