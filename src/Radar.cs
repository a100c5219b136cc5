/*
 * When CheckEnemy is called, highlights each non-clone Player whose collider lies within five
 * units of this object's position.
 */
using CloneTillYouAreGone;
using UnityEngine;

public class Radar : MonoBehaviour {

    public void CheckEnemy() {
        Collider[] colliders = Physics.OverlapSphere(transform.position, 5f);
        foreach (Collider collider in colliders) {
            Player player = collider.GetComponent<Player>();
            if (player != null && !player.isClone) {
                player.Highlight();
            }
        }
    }
}
