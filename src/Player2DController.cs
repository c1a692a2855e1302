using UnityEngine;

/// <summary>
/// The RequireComponent attributes make Unity add these components if they are missing, so the
/// GetComponent calls in Start find them.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SpriteRenderer))]
public class Player2DController : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("The speed at which the player moves")]
    public float moveSpeed = 5f;

    [Tooltip("Allow diagonal movement")]
    public bool canMoveDiagonally = true;

    [Header("Animation Settings")]
    [Tooltip("Name of the 'IsMoving' parameter in the Animator")]
    public string isMovingParameter = "IsMoving";

    [Tooltip("Name of the 'Speed' parameter in the Animator (optional)")]
    public string speedParameter = "Speed"; // Optional: for idle animation based on speed magnitude

    // Component references
    private Rigidbody2D rb;
    private Animator animator;
    private SpriteRenderer spriteRenderer;

    // Movement input
    private Vector2 movement;
    private float horizontalInput;
    private float verticalInput;
    private bool isMoving;

    void Start()
    {
        // Get components
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Check if Rigidbody2D exists
        if (rb == null)
        {
            Debug.LogError("Player2DController: Rigidbody2D component not found!");
            return;
        }

        // Configure Rigidbody2D for top-down movement (disable gravity)
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.gravityScale = 0f; // No gravity for top-down view
    }

    void Update()
    {
        // Get input from keyboard
        horizontalInput = Input.GetAxisRaw("Horizontal");
        verticalInput = Input.GetAxisRaw("Vertical");

        // Calculate movement vector
        if (canMoveDiagonally)
        {
            // Normalising keeps diagonal speed equal to straight speed. For example, (1,1) becomes
            // about (0.707,0.707), so speed stays 5 rather than about 7.07.
            movement = new Vector2(horizontalInput, verticalInput).normalized;
        }
        else
        {
            // Prioritize horizontal movement over vertical
            if (horizontalInput != 0)
            {
                movement = new Vector2(horizontalInput, 0f);
            }
            else
            {
                movement = new Vector2(0f, verticalInput);
            }
        }

        // Check if player is moving
        isMoving = movement.magnitude > 0.1f;

        // Flip sprite based on movement direction
        if (horizontalInput < 0)
        {
            spriteRenderer.flipX = false;
        }
        else if (horizontalInput > 0)
        {
            spriteRenderer.flipX = true;
        }

        // Update animator parameters
        UpdateAnimator();
    }

    /// <summary>
    /// Input is read in Update, and velocity is set on the physics step. At speed 5, the player
    /// moves 5 units per second.
    /// </summary>
    void FixedUpdate()
    {
        // Apply movement using Rigidbody2D
        rb.linearVelocity = movement * moveSpeed;
    }

    /// <summary>
    /// Updates the animator parameters based on current state
    /// </summary>
    private void UpdateAnimator()
    {
        if (animator == null)
        {
            return;
        }

        // Set IsMoving parameter for idle/moving animation switching
        if (!string.IsNullOrEmpty(isMovingParameter))
        {
            animator.SetBool(isMovingParameter, isMoving);
        }

        // Optional: Set Speed parameter for blend tree animations
        if (!string.IsNullOrEmpty(speedParameter))
        {
            // Without analog input this is only ever 0 or about 1.
            animator.SetFloat(speedParameter, movement.magnitude);
        }
    }

    /// <summary>
    /// Gets the current movement direction (useful for other scripts)
    /// </summary>
    public Vector2 GetMovementDirection()
    {
        return movement;
    }

    /// <summary>
    /// Checks if the player is currently moving
    /// </summary>
    public bool IsMoving()
    {
        return isMoving;
    }
}
