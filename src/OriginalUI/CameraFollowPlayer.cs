/*
 * Steps the camera toward the player's position at ground height plus offset, moving at most speed
 * times the frame time.
 */
using UnityEngine;

public class CameraFollowPlayer : OffsetBasedCamera
{
    [SerializeField]
    float speed;

    public void UpdateCameraPosition()
    {
        // Equals(null) also catches a destroyed Unity object that the plain null test misses.
        if (Main.player != null && !Main.player.Equals(null))
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(Main.player.transform.position.x, 0, Main.player.transform.position.z) + offset, speed * Time.deltaTime);
    }
}
