using UnityEngine;

/// <summary>
/// Places the object a set distance behind the target and height above it, easing yaw and height
/// toward the target each frame.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 5.0f;
    public bool dampHeight = true;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;

    /// <summary>
    /// This attribute has no effect on a method; Unity reads it only on a class.
    /// </summary>
    [AddComponentMenu("Camera-Control/Smooth Follow")]
    void LateUpdate()
    {
        // Early out if we don't have a target
        if (!target)
            return;

        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        if (dampHeight)
        {
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        }
        else
        {
            currentHeight = wantedHeight;
        }

        // Convert the angle into a rotation
        var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target.position;
        // The offset uses only the damped yaw, so target pitch and roll do not tilt the follow
        // position.
        transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        // Always look at the target
        transform.LookAt(target);
    }
}
