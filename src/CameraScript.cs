/*
 * Follows the player with an orthographic camera held at a fixed height, easing toward the player
 * every frame and then clamping the result so the visible area stays between two limit objects on
 * the x and z axes.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour 
{
    public GameObject player;

    public Vector3 bottomLeft;
    public Vector3 topRight;

    public GameObject bottomLeftLimit;
    public GameObject topRightLimit;

    private float orthSize;
    private float ratio;

    public float smoothTime = 2f;
    public float cameraY = 10f;

    private Vector3 velocity = Vector3.zero;

    void LateUpdate () 
    {
        orthSize = Camera.main.orthographicSize;
        ratio = (float) Screen.width / Screen.height;

        bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        topRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

        Vector3 targetPosition = player.transform.position;

        Vector3 result = Vector3.SmoothDamp (transform.position, targetPosition, ref velocity, smoothTime);
        
        // Half the view width is orthSize * ratio and half its depth is orthSize; with orthSize 5
        // at 16:9 and limits at x -20 and 20, the camera x stays within about -11.1 to 11.1.
        transform.position = new Vector3(Mathf.Clamp(result.x, bottomLeftLimit.transform.position.x + orthSize * ratio, topRightLimit.transform.position.x - orthSize * ratio),
            cameraY, Mathf.Clamp(result.z, bottomLeftLimit.transform.position.z + orthSize, topRightLimit.transform.position.z - orthSize));
    }
}
