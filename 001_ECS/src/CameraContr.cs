/*
 * Flies the attached camera transform from mouse and keyboard input, running Orbit, Zoom and Move
 * in that order every frame. Left drag rotates, the scroll wheel moves along the local forward
 * axis, and middle drag, WASD and QE translate; each step applies once per frame and is not scaled
 * by Time.deltaTime.
 */
using UnityEngine;

public class CameraContr : MonoBehaviour
{
    private float startZ;
    private void Start()
    {      
        // Seeds currentZoomValue from the starting z, replacing its -28 default.
        startZ = transform.position.z;
        currentZoomValue = startZ;
    }

    private void Update()
    {
        Orbit();
        Zoom();
        Move();

    }

    public float mousSpeed = 50;

    public float sensitivityMouse = 2f;
    public float sensitivetyKeyBoard = 0.1f;
    public float sensitivetyMouseWheel = 2;
    private float currentZoomValue = -28;
    void Orbit()
    {
        if (Input.GetMouseButton(0))
        {
            transform.Rotate(Vector3.up, Input.GetAxis("Mouse X") * sensitivityX);

            transform.Rotate(Vector3.right, -Input.GetAxis("Mouse Y") * sensitivityY);

            // Yaw and pitch applied in local space can build up roll, so z is reset to keep the
            // horizon level.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);

        }
    }

    public float sensitivityX = 2f;
    public float sensitivityY = 2f;
    public float sensitivetyZ = 2f;
    void Zoom()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {  
                // The net step is 0.125 of the axis: a wheel value of 0.1 moves the camera 0.0125
                // units forward.
                var zoom = Input.GetAxis("Mouse ScrollWheel") * 0.5f;
                currentZoomValue +=  zoom;

            transform.Translate(Vector3.forward * 0.25f * zoom, Space.Self);

        }
    }


    void Move()
    {
        if (Input.GetMouseButton(2))
        {
            // Both pan axes use sensitivityX, and the negative factor moves the camera opposite to
            // the mouse.
            transform.Translate((Vector3.up * Input.GetAxis("Mouse Y") * sensitivityX) * -0.01f, Space.Self);

            transform.Translate((Vector3.right * Input.GetAxis("Mouse X") * sensitivityX) * -0.01f, Space.Self);
        }

        if (Input.GetKey(KeyCode.A))
        {
            transform.Translate(Vector3.right * -0.05f, Space.Self);
        }
        if (Input.GetKey(KeyCode.D))
        {
            transform.Translate(Vector3.right * 0.05f, Space.Self);
        }
        // Q and E move along world up, while the other keys use the camera's local axes.
        if (Input.GetKey(KeyCode.Q))
        {
            transform.Translate(Vector3.up * 0.05f, Space.World);
        }
        if (Input.GetKey(KeyCode.E))
        {
            transform.Translate(Vector3.up * -0.05f, Space.World);
        }
        if (Input.GetKey(KeyCode.W))
        {
            transform.Translate(Vector3.forward * 0.05f, Space.Self);
        }
        if (Input.GetKey(KeyCode.S))
        {
           transform.Translate(Vector3.forward * -0.05f, Space.Self);
        }



    }
}
