/*
 * Mouse-look camera that turns the player body for yaw and pitches only the camera, using a saved
 * sensitivity read in Awake. It also listens for the input manager's enemy-move request and
 * answers by raycasting forward from the camera and broadcasting the hit point through its own
 * static event. Player is fetched in Start, so LateUpdate depends on Start having run first.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("Camera Settings")]
    [SerializeField]private Vector2 sensitivity;

    private Transform player;

    /// <summary>
    /// Accumulated pitch and yaw in degrees; pitch is kept within -90 to 90 so the view cannot flip
    /// over.
    /// </summary>
    private float xRotation = 0f;
    private float yRotation = 0f;

    public static event EventHandler<EnemyMoveEventArgs> OnEnemyMoveEvent;
    public class EnemyMoveEventArgs : EventArgs
    {
        public Vector3 position;
    }

    private void Awake()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        InputManager.OnEnemyMoveEvent += MoveEnemy;

        SaveSystem.MouseSensitivity sensitivity = SaveSystem.GetMouseSensitivity(SaveSystem.Load());
        this.sensitivity = new Vector2(sensitivity.X, sensitivity.Y);
    }
    private void Start()
    {
        player = Player.Instance;
    }
    private void OnDestroy()
    {
        InputManager.OnEnemyMoveEvent -= MoveEnemy;
    }
    private void LateUpdate()
    {
        Vector2 lookInput = InputManager.GetLookInput();

        // Skips all rotation work on frames with no look input.
        if(lookInput == Vector2.zero) return;

        float mouseX = lookInput.x * sensitivity.x;
        float mouseY = lookInput.y * sensitivity.y;

        yRotation += mouseX;
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        // Moves the body only halfway toward the target yaw each frame; with a body at 0 and a
        // target of 20, the result is 10.
        float smoothedYRotation = Mathf.LerpAngle(player.rotation.eulerAngles.y, yRotation, 0.5f);

        player.rotation = Quaternion.Euler(0, smoothedYRotation, 0);
        // The camera takes both pitch and the smoothed yaw, while the body above only yaws, so the
        // body stays upright.
        transform.rotation = Quaternion.Euler(xRotation, smoothedYRotation, 0);
    }
    public void SetSensitivity(Vector2 sensitivity)
    {
        this.sensitivity = sensitivity;
    }
    public Vector2 GetSensitivity()
    {
        return sensitivity;
    }
    private void MoveEnemy(object sender, EventArgs e)
    {
        // Reaches at most 100 units; a miss raises no event at all.
        if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, 100f))
        {
            OnEnemyMoveEvent?.Invoke(this, new EnemyMoveEventArgs
            {
                position = hit.point
            });
        }
    }

}
