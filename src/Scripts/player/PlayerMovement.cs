/*
 * Moves the player's CharacterController each frame from InputManager input. Horizontal velocity
 * comes from normalised move input rotated by the player's rotation. Vertical velocity comes from
 * a jump impulse while grounded and from boosted gravity while airborne, clamped at MAX_GRAVITY.
 * Grounding is a sphere check at groundCheck. The class also raises movement and jump events.
 * OnNotJumping is tied to one jump through canInvokeOnNotJumping, which lets the landing and
 * descent paths fire it once per jump.
 */
using System;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Header("Movement Settings")]
    [SerializeField]private float speed = 10f;
    [SerializeField]private float jumpHeight = 10f;

    [Header("Environment Settings")]
    [SerializeField]private float gravity = -9.81f;
    [SerializeField]private float gravityMultiplier = 4f;
    [SerializeField]private float groundDistance = 0.1f;

    [Header("References")]
    [SerializeField]private Transform groundCheck;
    [SerializeField]private LayerMask groundMask;

    private CharacterController controller;
    private Vector3 velocity;
    private bool isGrounded;
    /// <summary>
    /// Set true when a jump impulse is applied, and cleared when landing or descent raises
    /// OnNotJumping.
    /// </summary>
    private bool canInvokeOnNotJumping = false;
    /// <summary>
    /// Lower bound for velocity.y, so falls never exceed 17 units per second downward.
    /// </summary>
    private const float MAX_GRAVITY = -17f;

    public event EventHandler OnMovement;
    public event EventHandler OnJumping;
    public event EventHandler OnNotMoving;
    public event EventHandler OnNotJumping;

    private void Awake()
    {  
        InputManager.OnMovePerformedEvent += KeyPressedMove;     
        InputManager.OnMoveCanceledEvent += KeyReleasedMove;
        InputManager.OnJumpPerformedEvent += KeyPressedJump;
        InputManager.OnJumpCanceledEvent += KeyReleasedJump;
    }
    private void Start()
    {
        controller = GetComponent<CharacterController>();
    }
    private void Update()
    {
        HorizontalMovement();
        VerticalMovement();

        // Velocity is held in units per second and scaled by the frame time here.
        controller.Move(Time.deltaTime * velocity);
    }
    private void OnDestroy()
    {
        InputManager.OnMovePerformedEvent -= KeyPressedMove;     
        InputManager.OnMoveCanceledEvent -= KeyReleasedMove;
        InputManager.OnJumpPerformedEvent -= KeyPressedJump;
        InputManager.OnJumpCanceledEvent -= KeyReleasedJump;
    }

    private void HorizontalMovement()
    {
        Vector2 moveInput = InputManager.GetMoveInput();
        // Normalising stops diagonals from being faster. Input (1,1) becomes about (0.707,0.707),
        // giving a horizontal speed of 10 rather than 14.1 at the default speed.
        moveInput.Normalize();
        velocity.x = moveInput.x * speed;  
        velocity.z = moveInput.y * speed;

        // The rotation acts on the whole vector, y included. The x and z parts are rebuilt from
        // input each frame before it is applied.
        velocity = transform.rotation * velocity;
    }
    private void VerticalMovement()
    {
        // The previous state is kept so a landing can be detected as a change from airborne to
        // grounded.
        bool groundedBeforeCheck = isGrounded;
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

        if (isGrounded) {
            ResetGravityAtLanding(groundedBeforeCheck);

            HandleJump();
        } else {
            ApplyGravity();
        }
    }

    private void ResetGravityAtLanding(bool groundedBeforeCheck)
    {
        if (!groundedBeforeCheck) {
            // Clears the fall speed gathered in the air on the first grounded frame.
            velocity.y = 0f;
            if(canInvokeOnNotJumping)
            {
                canInvokeOnNotJumping = false;
                OnNotJumping?.Invoke(this, EventArgs.Empty);
            }
        }                
    }
    private void HandleJump()
    {
        if (InputManager.IsJumpTriggered()) {
            // Uses v = sqrt(2·h·|g|). With the defaults that is sqrt(10·2·9.81) ≈ 14.0. Airborne
            // gravity is multiplied by 4 while rising, so the apex is about 196.2 / (2·39.24) ≈
            // 2.5 units.
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);

            canInvokeOnNotJumping = true;
        }
    }

    private void ApplyGravity()
    {

        float gravityThisFrame = gravity * Time.deltaTime * gravityMultiplier;

        // Once this frame's step would turn velocity.y downward, the multiplier is halved. With
        // the defaults, gravity drops from -39.24 to -19.62 per second squared.
        if(velocity.y + gravityThisFrame < 0)
        {
            if(!InputManager.IsJumpingPressed() && canInvokeOnNotJumping)
            {
                canInvokeOnNotJumping = false;
                OnNotJumping?.Invoke(this, EventArgs.Empty);
            }

            gravityThisFrame = gravity * Time.deltaTime * (gravityMultiplier/2);
        }

        velocity.y += gravityThisFrame;
        // Clamp to the terminal fall speed.
        velocity.y = Mathf.Max(velocity.y, MAX_GRAVITY);
    }

    private void KeyPressedMove(object sender, EventArgs args)
    {
        OnMovement?.Invoke(this, EventArgs.Empty);
    } 

    private void KeyPressedJump(object sender, EventArgs args)
    {
        // Ignored in the air, matching HandleJump, which applies the impulse only when grounded.
        if(!isGrounded) return;
        OnJumping?.Invoke(this, EventArgs.Empty);
    } 
    private void KeyReleasedMove(object sender, EventArgs args)
    {
        OnNotMoving?.Invoke(this, EventArgs.Empty);
    } 

    private void KeyReleasedJump(object sender, EventArgs args)
    {
        // A release while still rising is ignored. ApplyGravity raises OnNotJumping once the
        // player starts to descend.
        if(velocity.y>0f) return;
        OnNotJumping?.Invoke(this, EventArgs.Empty);
    } 

    private void OnDrawGizmos(){
        // Red when the ground check hits, yellow otherwise, drawn in the editor.
        Gizmos.color = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask) ? Color.red : Color.yellow;
        Gizmos.DrawWireSphere(groundCheck.position, groundDistance);
    }
}
