/*
 * Connects one scene object to the editor side window. OpenWindow alternately closes the window or
 * fills it with position, colour, name and visibility fields, each field wired to a setter that
 * edits obj. UpdateData pushes obj's current values back into those fields by window, group and
 * label, so those strings must match the ones used when the fields were created.
 */
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectTest : MonoBehaviour
{
    public Transform obj;
    public UI_ModeEditorRightWindowsControl uiControl;
    private Vector3 v;
    /// <summary>
    /// Odd counts open the window and even counts close it: the first call gives 1 and opens, the
    /// second gives 2 and closes.
    /// </summary>
    private int click = 0;
    public void OpenWindow()
    {
        click++;
        if (click%2==0)
        {
            uiControl.CloseWindow();
        }
        else
        {
            uiControl.CreateSelect(_UIEditorItemType.inputField, "窗口1", "属性", null, new string[] { "坐标", obj.transform.position.y.ToString(), "m", TMP_InputField.ContentType.DecimalNumber.ToString() });
            uiControl.CreateSelect(_UIEditorItemType.numType, "窗口1", "属性", MovePosX, new string[] { "坐标X", obj.transform.position.x.ToString(), "", TMP_InputField.ContentType.DecimalNumber.ToString() });
            uiControl.CreateSelect(_UIEditorItemType.numType, "窗口1", "属性", MovePosY, new string[] { "坐标Y", obj.transform.position.y.ToString(), "m", TMP_InputField.ContentType.DecimalNumber.ToString() });
            uiControl.CreateSelect(_UIEditorItemType.numType, "窗口1", "属性", MovePosZ, new string[] { "坐标Z", obj.transform.position.z.ToString(), "米", TMP_InputField.ContentType.DecimalNumber.ToString() });

            // The colour field starts at black rather than the material's colour; UpdateData later
            // shows the real one.
            uiControl.CreateSelect(_UIEditorItemType.colorType, "窗口2", "内容", SetColor, new string[] { "颜色", UnityEngine.Color.black.ToString() });
            uiControl.CreateSelect(_UIEditorItemType.selesctType, "窗口2", "显示", SetName, new string[] { "名称", obj.name });
            uiControl.CreateSelect(_UIEditorItemType.boolType, "窗口2", "显示", SetActive, new string[] { "显示", true.ToString() });
        }
      
    }

    public void UpdateData()
    {
        uiControl.SetSelect("窗口1", "属性", "坐标X", obj.transform.position.x.ToString());
        uiControl.SetSelect("窗口1", "属性", "坐标Y", obj.transform.position.y.ToString());
        uiControl.SetSelect("窗口1", "属性", "坐标Z", obj.transform.position.z.ToString());
        uiControl.SetSelect("窗口2", "内容", "颜色", GetColor().ToString());
        uiControl.SetSelect("窗口2", "显示", "名称", obj.name);
        uiControl.SetSelect("窗口2", "显示", "显示", obj.gameObject.activeInHierarchy.ToString());

    }

    public void SetName( string valueName)
    {
       
        obj.name = valueName;
        
    }

    public void MovePosX(string x)
    {
        // v is reloaded from the position first, and a failed parse, which zeroes v.x, never
        // reaches the object; 3.5 moves x to 3.5, while abc leaves the position unchanged.
        v = obj.position;
        if (float.TryParse(x, out v.x))
        {
            obj.position = v;
        }
        else
        {
            v = obj.position;
        }
    }
    public void MovePosY(string y)
    {
        v = obj.position;
        if (float.TryParse(y, out v.y))
        {
            obj.position = v;
        }
        else
        {
            v = obj.position;
        }
    }
    public void MovePosZ(string z)
    {
        v = obj.position;
        if (float.TryParse(z, out v.z))
        {
            obj.position = v;
        }
        else
        {
            v = obj.position;
        }
    }
   

    public void SetColor(string color)
    {
        // Reading material gives the renderer its own material instance, so only this object's
        // colour changes.
        obj.GetComponent<MeshRenderer>().material.color = UI_ColorSelect.StringToColor(color);
    }
    public Color GetColor()
    {
        return obj.GetComponent<MeshRenderer>().material.color;
    }

    public void SetActive(string isActive)
    {
        // Only the exact text True shows the object, which matches the bool.ToString value the
        // visibility field was created with.
        obj.gameObject.SetActive(isActive == "True");
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
      

    }
}
