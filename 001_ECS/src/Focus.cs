/*
 * Turns its object to face the same way as a target, or the opposite way when reverse is set,
 * using the main camera when no target is assigned; it aligns on enable and, unless once is set,
 * again every LateUpdate.
 */
using UnityEngine;

public class Focus : MonoBehaviour
{
    [SerializeField]
    public Transform target;
    [SerializeField]
    private bool once;
    [SerializeField]
    private bool reverse;
    [SerializeField]
    private float distance = 10;

    private void OnEnable()
    {
        Follow();
    }

    private void LateUpdate()
    {
        if (once)
            return;
        Follow();
    }

    private void Follow()
    {
        if (!target)
        {
            target = Camera.main.transform;
        }

        var targetRotation = Quaternion.identity;

        targetRotation.SetLookRotation(reverse ? -target.forward : target.forward, target.up);
        transform.rotation = targetRotation;
    }

}
