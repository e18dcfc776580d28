/*
 * Moves the level editor camera in world space from keyboard input every LateUpdate. Nothing moves
 * while LevelEditorController.AllowInteraction is false.
 */
using UnityEngine;

public class LevelEditorCamera : MonoBehaviour
{
    private LevelEditorController _controller;
    public float moveSpeed = 10f;
    public float ZoomSpeed = 200f;

    void Start()
    {
        _controller = FindObjectOfType<LevelEditorController>();
    }

    /// <summary>
    /// Allow Camera movement with W S A D input keys.
    /// </summary>
    void LateUpdate()
    {
        // _controller is found in Start, so it is available by the first LateUpdate.
        if (!_controller.AllowInteraction)
        {
            return;
        }
        Move(Space.World);
    }

    private void Move(Space relativeTo)
    {
        // Each key moves the camera moveSpeed units per second. At 60 fps with the default 10,
        // that is about 0.167 units per frame. Keys combine, so W and D together move on both
        // axes.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            transform.Translate(0, 0, moveSpeed * Time.deltaTime, relativeTo);
        }
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            transform.Translate(-moveSpeed * Time.deltaTime, 0, 0, relativeTo);
        }
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            transform.Translate(moveSpeed * Time.deltaTime, 0, 0, relativeTo);
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            transform.Translate(0, 0, -moveSpeed * Time.deltaTime, relativeTo);
        }
        // Q or PageUp moves the camera down along world Y, and E or PageDown moves it up.
        if (Input.GetKey(KeyCode.Q) || Input.GetKey(KeyCode.PageUp))
        {
            transform.Translate(0, -moveSpeed * Time.deltaTime, 0, relativeTo);
        }
        if (Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.PageDown))
        {
            transform.Translate(0, moveSpeed * Time.deltaTime, 0, relativeTo);
        }
    }
}
