/*
 * Pans an orthographic camera while the middle mouse button is held and zooms it with the scroll
 * wheel.
 */
using UnityEngine;

public class CamScript : MonoBehaviour
{
    public float panSpeed = -0.01f;
    public float zoomRate = 2f;
    
    private float dX = 0f;
    private float dY = 0f;
    
    void Update() {
        // Clearing here makes dX and dY hold only this frame's mouse movement when LateUpdate
        // reads them.
        dX = dY = 0f;
    }

    void LateUpdate()
    {
        if (Input.GetMouseButton(2)) {
            dX += Input.GetAxis("Mouse X") * panSpeed;
            dY -= Input.GetAxis("Mouse Y") * -panSpeed;

            // Lerp by Time.deltaTime covers only a fraction of the offset each frame, which
            // smooths the pan.
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x + dX, transform.position.y + dY, transform.position.z), Time.deltaTime);
        }

        // Scrolling up gives a positive axis value, which with a positive zoomRate shrinks the
        // view size and zooms in.
        camera.orthographicSize += Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * -zoomRate;
    }

    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360) angle += 360;
        if (angle > 360) angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
}
