/*
 * Moves a rig in three ways. The right stick sets horizontal rigidbody velocity relative to where
 * the camera faces. The left stick, or the right stick with grip held, flies vertically. Keys
 * shift or turn it at a desk. Stick handlers are hooked to VRInput's static events in Start and
 * unhooked in OnDestroy, while keyboard input and optional ground following run in Update.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class VRMover : MonoBehaviour
{
    public float KeyboardMoveSpeed = 1;
    public float Speed;
    public float Position;
    public Rigidbody rigidBody;
    public Camera Camera;
    public Collider Collider;
    public float FlyDeadZone = 0.5f;
    public bool Move = true;
    public bool Fly = true;
    public bool RaycastYPositionHandle;

    void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        Camera = GetComponentInChildren<Camera>();

        // Move and Fly are read only here, so changing them after Start neither adds nor removes
        // the subscriptions.
        if (Move)
        {
            VRInput.RightStickPosition += HandleMove;
        }
        if (Fly)
        {
            VRInput.LeftStickPosition += HandleFly;
        }
    }

    private void HandleFly(Vector2 dir)
    {
        Debug.Log($"dir.y = {dir.y}");
        // Vertical flight is skipped while the stick leans sideways past the dead zone: dir (0.2,
        // 0.6) with dead zone 0.5 climbs 0.6 units per second, while dir (0.7, 0.6) does not
        // climb.
        if (Math.Abs(dir.x) < FlyDeadZone)
        {
            var flyVector = Vector3.up * dir.y;
            transform.position += flyVector * Time.deltaTime;
        }
    }

    private void OnDestroy()
    {
        // The events are static and outlive this object, so without unsubscribing they would keep
        // calling a destroyed component.
        VRInput.RightStickPosition -= HandleMove;
        VRInput.LeftStickPosition -= HandleFly;
    }

    private void Update()
    {
        if (RaycastYPositionHandle)
        {
            HandleYpos();
        }

        KeyboardMove();

    }

    private void KeyboardMove()
    {
        if (rigidBody == null)
        {
            return;
        }
        Vector3 moveDir = new Vector3(0, 0, 0);
        float rotateDir = 0;

        if (Input.GetKey(KeyCode.PageUp))
        {
            moveDir += Vector3.up * KeyboardMoveSpeed;
        }
        if (Input.GetKey(KeyCode.PageDown))
        {
            moveDir -= Vector3.up * KeyboardMoveSpeed;
        }
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            moveDir -= Camera.transform.right * KeyboardMoveSpeed;
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            moveDir += Camera.transform.right * KeyboardMoveSpeed;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            moveDir -= GetMoveVector(Camera.transform.forward) * KeyboardMoveSpeed;
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            moveDir += GetMoveVector(Camera.transform.forward) * KeyboardMoveSpeed;
        }
        if (Input.GetKey(KeyCode.Home))
        {
            // Turning adds 0.3 degrees per frame while the key is held, with no delta time
            // applied.
            rotateDir += 0.3f;
        }
        if (Input.GetKey(KeyCode.End))
        {
            rotateDir -= 0.3f;
        }

        if(moveDir.magnitude > 0)
        {
            rigidBody.position += moveDir * Time.deltaTime;
        }

        if (rotateDir != 0)
        {
            Quaternion rot = Quaternion.Euler(0, rotateDir, 0);
            // The offset from the camera is rotated and added back, so the rig turns around the
            // camera's position instead of its own origin.
            transform.position = rot * (transform.position - Camera.transform.position) + Camera.transform.position;
            transform.rotation = rot * transform.rotation;
        }
    }

    private void HandleMove(Vector2 dir)
    {
        // With grip held, the same dir feeds both vertical flight and VRRotator's yaw.
        if (Input.GetButton("XRI_Right_GripButton") || Input.GetAxis("XRI_Right_Grip") > 0.5f)
        {
            HandleFly(dir);

            var rotator = GetComponent<VRRotator>();
            if (rotator != null)
            {
                rotator.Rotate(dir);
            }

        }
        else
        {
            var moveVector = new Vector3(dir.x, 0, dir.y);
            // Speed scales with stick tilt: dir (0, 1) with Speed 2 gives velocity 2 along the
            // flattened camera forward, and dir (0, 0.5) gives 1.
            var speed = moveVector.magnitude * Speed;

            moveVector = Camera.transform.TransformDirection(moveVector);
            moveVector = GetMoveVector(moveVector);
            moveVector *= speed;

            rigidBody.velocity = moveVector;
        }
    }

    private Vector3 GetMoveVector(Vector3 dir)
    {
        Vector3 moveVector = dir;
        // Dropping y before normalizing keeps motion level; a vector pointing straight up or down
        // normalizes to zero, so it gives no move.
        moveVector.y = 0;
        moveVector.Normalize();

        return moveVector;
    }

    private void HandleYpos()
    {
        if (Physics.Raycast(Collider.transform.position, -Collider.transform.up, out var hitInfo, 100) && Vector3.Angle(-Collider.transform.up, hitInfo.point - Collider.transform.position) < 20)
        {
            // The target shifts y by Position minus the ground distance: with Position 1.7 and a
            // hit 2.0 below, the target is 0.3 lower, and the 0.05 lerp closes 5% of that gap each
            // frame.
            var pos = rigidBody.transform.position + new Vector3(0, Position - hitInfo.distance, 0);

            rigidBody.transform.position = Vector3.Lerp(rigidBody.transform.position, pos, 0.05f);
        }
    }
}
