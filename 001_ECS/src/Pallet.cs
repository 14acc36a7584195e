/*
 * Component on a pallet object that holds its center offset, two flags and an address.
 */
using UnityEngine;

public class Pallet : MonoBehaviour
{
    public Vector3 CenterOffset = Vector3.zero;
    public bool IsInit = false;
    public bool isWaitingHoistTask = false;
    public string address;
}
