/*
 * Each frame turns rotPart so its up axis follows the surface normal of the Floor layer below it,
 * keeping its heading. It uses world up when nothing is hit, and a Lerp factor of 1 means the turn
 * is immediate.
 */
using UnityEngine;

public class Downward : MonoBehaviour
{
    [SerializeField] private Transform rotPart; //关节模型,让关节模型朝向地形

    void Update()
    {
        var angle = GetRoadAngle();
        var rot = Quaternion.LookRotation(Vector3.ProjectOnPlane(rotPart.forward, angle), angle);
        rotPart.rotation = Quaternion.Lerp(rotPart.rotation, rot, 1f);
    }

    Vector3 GetRoadAngle()
    {
        bool isRoad = false;
        RaycastHit raycastHit;
        // The ray starts 0.25 above the pivot, so a part resting on the floor still hits the
        // floor.
        if (Physics.Raycast(rotPart.position + new Vector3(0f, 0.25f, 0f), Vector3.down, out raycastHit, 1000f
                , LayerMask.GetMask("Floor")))
        {
            if (raycastHit.transform != null)
            {
                isRoad = true;
            }
        }

        if (!isRoad)
            return Vector3.up;

        return raycastHit.normal;
    }
}
