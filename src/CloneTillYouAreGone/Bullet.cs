/*
 * Each bullet removes itself after 3 seconds, on touching anything on the Obstacle layer, or once
 * its rigidbody slows below 20. Player.Shoot sets playerNumber, and Player reads it to ignore
 * shots from its own side.
 */
using UnityEngine;

namespace CloneTillYouAreGone
{
    public class Bullet : MonoBehaviour
    {
        public int playerNumber;
        private void Awake()
        {
            Destroy(gameObject, 3f);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
            {
                Destroy(gameObject);
            }
        }

        private void Update()
        {
            // Destroy bullet when its speed drops below 20f
            if (GetComponent<Rigidbody>().velocity.magnitude < 20f)
            {
                Destroy(gameObject);
            }
        }
    }
}
