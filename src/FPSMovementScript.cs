/*
 * Drives a first-person character. Each frame it turns keyboard axes into a horizontal velocity,
 * keeps the vertical speed from the last frame for jumping and gravity, moves the
 * CharacterController, and then turns the camera up and down and the body left and right with the
 * mouse. Holding R shrinks the controller and lowers both speeds, and Start locks and hides the
 * cursor.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class FPSMovementScript : MonoBehaviour
{
    public float walkSpeed = 6f;
    public float runSpeed = 12f;
    public float jumpPower = 7f;
    public float gravity = 10f;

    public float lookSpeed = 2f;
    public float lookXLimit = 45f;

    public float defaultHeight = 2f;
    public float crouchHeight = 1f;
    public float crouchSpeed = 3f;

    public Camera playerCamera;

    private Vector3 moveDirection = Vector3.zero;
    private float rotationX = 0;

    private bool canMove = true;
    private CharacterController characterController;
    private float configuredWalkSpeed, configuredRunSpeed;
    private void Start()
    {
        characterController = GetComponent<CharacterController>();
        configuredWalkSpeed = walkSpeed;
        configuredRunSpeed = runSpeed;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
    private void Update()
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);

        bool isRunning = Input.GetKey(KeyCode.LeftShift);
        float curSpeedX = canMove ? (isRunning ? runSpeed : walkSpeed) * Input.GetAxis("Vertical") : 0;
        float curSpeedY = canMove ? (isRunning ? runSpeed : walkSpeed) * Input.GetAxis("Horizontal") : 0;
        // moveDirection is rebuilt on the next line, so the vertical speed is saved here to carry
        // jumps and falls across frames.
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY);

        if (Input.GetButton("Jump") && canMove && characterController.isGrounded)
        {
            moveDirection.y = jumpPower;
        }
        else
        {
            moveDirection.y = movementDirectionY;
        }

        // Gravity acts only while airborne, so on the ground y keeps the speed it landed with and
        // keeps pressing the controller down.
        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.R) && canMove)
        {
            // curSpeedX and curSpeedY have already been computed this frame, so the speeds set in
            // this block take effect on the next frame.
            characterController.height = crouchHeight;
            // Crouching overwrites the public speeds, and releasing R restores the walkSpeed and
            // runSpeed that were set when the player started.
            walkSpeed = crouchSpeed;
            runSpeed = crouchSpeed;
        }
        else
        {
            characterController.height = defaultHeight;
            walkSpeed = configuredWalkSpeed;
            runSpeed = configuredRunSpeed;
        }

        characterController.Move(moveDirection * Time.deltaTime);

        if (canMove)
        {
            rotationX += -Input.GetAxis("Mouse Y") * lookSpeed;
            // With lookXLimit 45 the camera never tilts past 45 degrees up or down, while yaw has
            // no limit and turns the whole body.
            rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
            playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, 0);
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * lookSpeed, 0);
        }
    }
}
