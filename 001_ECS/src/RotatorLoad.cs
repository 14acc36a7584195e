/*
 * Turns the loading image about its Z axis by -30 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class RotatorLoad : MonoBehaviour
{
    [SerializeField]
    private GameObject imageObj;

    private void Update()
    {
        imageObj.transform.localEulerAngles = new Vector3(0, 0, imageObj.transform.localEulerAngles.z - 30 * Time.deltaTime);
    }
}
