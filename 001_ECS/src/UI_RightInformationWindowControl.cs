using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Placeholder behaviour with no logic.
/// </summary>
public class  UI_RightInformationWindowControl : MonoBehaviour
{


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
      
    }
}
