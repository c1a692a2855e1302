/*
 * Moves this camera in LateUpdate, after the target has moved for the frame, toward the target's x
 * and y plus offset, optionally clamped to a rectangle and optionally eased. Without an assigned
 * target it falls back to the object tagged Player, then to one named player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFollow2D : MonoBehaviour
{
    [Header("Target Settings")]
    [Tooltip("The target to follow (usually the player)")]
    public Transform target;

    [Header("Follow Settings")]
    [Tooltip("How fast the camera follows (higher = faster)")]
    public float followSpeed = 2f;

    [Tooltip("Offset from the target position")]
    public Vector3 offset = new Vector3(0f, 0f, -10f);

    [Tooltip("Should the camera use smooth following?")]
    public bool smoothFollow = true;

    [Header("Bounds (Optional)")]
    [Tooltip("Limit camera movement to these bounds")]
    public bool useBounds = false;
    public float minX = -50f;
    public float maxX = 50f;
    public float minY = -50f;
    public float maxY = 50f;

    /// <summary>
    /// The camera's own starting z is kept for every frame, so offset.z is not used.
    /// </summary>
    private float initialZ;

    void Start()
    {
        initialZ = transform.position.z;

        // Try to find player if target not set
        if (target == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player == null)
            {
                player = GameObject.Find("player");
            }
            if (player != null)
            {
                target = player.transform;
            }
            else
            {
                Debug.LogWarning("CameraFollow2D: No target assigned and couldn't find player!");
            }
        }
    }

    void LateUpdate()
    {
        if (target == null)
            return;

        // Calculate desired position
        Vector3 desiredPosition = new Vector3(
            target.position.x + offset.x,
            target.position.y + offset.y,
            initialZ 
        );

        // Apply bounds if enabled
        if (useBounds)
        {
            // Clamping the goal before easing keeps the eased path heading toward a point inside
            // the bounds.
            desiredPosition.x = Mathf.Clamp(desiredPosition.x, minX, maxX);
            desiredPosition.y = Mathf.Clamp(desiredPosition.y, minY, maxY);
        }

        // Apply follow
        if (smoothFollow)
        {
            // The fraction followSpeed × deltaTime closes part of the gap each frame: 2 × 0.016 at
            // 60 fps moves 3.2% of the remaining distance, and a fraction of 1 or more snaps,
            // since Lerp clamps it.
            transform.position = Vector3.Lerp(transform.position, desiredPosition, followSpeed * Time.deltaTime);
        }
        else
        {
            transform.position = desiredPosition;
        }
    }

    // Method to set bounds at runtime if needed
    public void SetBounds(float minX, float maxX, float minY, float maxY)
    {
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        this.useBounds = true;
    }
}
