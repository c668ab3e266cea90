/*
 * Swings the camera's yaw between -viewAngle and +viewAngle as the mouse moves across the screen.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {
    [Range(0, 45)]
    public float viewAngle;

    void Update() {
        float x = Input.mousePosition.x / Screen.width;
        x = Mathf.Clamp01(x);
        // Smoothstep easing: with x 0.25 and viewAngle 20, x becomes 0.156 and the angle -13.75.
        x = 3 * x * x - 2 * x * x * x;
        float angle = -viewAngle + viewAngle * 2 * x;
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, angle, transform.rotation.eulerAngles.z);
    }
}
