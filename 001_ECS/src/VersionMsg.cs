/*
 * A popup that, each time it opens, shows a text file read from the streaming assets folder, and
 * closes through OnExit.
 */
using SyvoZo;
using System.IO;
using TMPro;
using UnityEngine;

public class VersionMsg : AbstractPopWindow
{
    [SerializeField]
    TextMeshProUGUI txt;
    public override void OnEnter()
    {
        base.OnEnter();   
        string filePath = Path.Combine(Application.streamingAssetsPath, "版本信息.txt");
        txt.text = File.ReadAllText(filePath);
    }
    public void Close()
    {
        this.OnExit ();
    }


}
