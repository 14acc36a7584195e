using UnityEngine;

/// <summary>
/// Component of the data source page that the view holds a reference to.
/// </summary>
public class SyncTheSavedData : MonoBehaviour
{
}
