/*
 * Cycles the textures loaded from a path on a GameObject's Image or RawImage, and shows a default
 * texture while loading or when nothing loads. StartPlayer(path) restarts a coroutine that loads
 * the list and calls ChangePic. ChangePic shows the texture at num and schedules itself again
 * through WaitChange every `time` seconds. Disabling the component stops the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
public class LoopThroughImages : MonoBehaviour
{
    public Texture2D defSp;
    public float time = 2f;

    public string picPath;
    public GameObject playObj;

    public bool isLoop=true;

    public List<Texture2D> texs;
    public int num;
    public void StartPlayer(string path)
    {
        if (path == null)
        {
            path = "";
        }
        picPath = path;
        // Each call stops the earlier cycle before starting a new one.
        StopAllCoroutines();
        StartCoroutine(StartPlayer());
    }

    /// <summary>
    /// Shows the default and waits one frame before loading, so the default is on screen while
    /// LoadPic reads the files.
    /// </summary>
    IEnumerator StartPlayer()
    {
        if (playObj == null)
        {
            playObj = gameObject;
        }
        SetPic(playObj, defSp);
        yield return null;
        //获取图片数据
        LoadPic();
        num = 0;
        ChangePic();
    }
    IEnumerator WaitChange()
    {
        yield return new WaitForSeconds(time);
        ChangePic();
    }

    /// <summary>
    /// With three textures, num goes 0, 1, 2. At 3 it wraps to 0 when isLoop is set; otherwise the
    /// cycle ends on the last texture. A single texture is shown with no further scheduling.
    /// </summary>
    public void ChangePic()
    {
        if (playObj == null)
        {
            playObj = gameObject;
        }
        if (texs == null || texs.Count < 1)
        {
            SetPic(playObj, defSp);
            return;
        }
        if (texs.Count == 1)
        {
            //暂停
            SetPic(playObj, texs[0]);
            return;
        }
        if (num >= texs.Count)
        {
            if(!isLoop)
            {
                StopAllCoroutines();
                return;
            }
            num = 0;
        }
        SetPic(playObj, texs[num]);
        num++;
        // Unity cannot start a coroutine on an inactive object, so the chain stops here while the
        // object is hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(WaitChange());
        }

    }

    public void SetPic(GameObject obj, Texture2D tx)
    {
        // Both components are set when both exist; the Image gets a sprite converted from the
        // texture.
        if (obj.GetComponent<Image>() != null)
        {
            obj.GetComponent<Image>().sprite = LoadImage.Texture2DToSprite(tx);
        }
        if (obj.GetComponent<RawImage>() != null)
        {
            obj.GetComponent<RawImage>().texture = tx;
        }
    }
    Texture2D SpriteToTexture(Sprite s)
    {
        Texture2D tx = new Texture2D((int)(s.rect.width), (int)(s.rect.height));
        Color[] colors = s.texture.GetPixels((int)s.textureRect.x, (int)s.textureRect.y,
            (int)s.textureRect.width, (int)s.textureRect.height);
        tx.SetPixels(colors);
        tx.Apply();

        return tx;

    }

   
    int LoadPic()
    {
        texs = LoadImage.GetFileAllPictionary(picPath);
        if (texs != null)
        {
            return texs.Count;
        }
        return 0;
    }

    public void CloseThis()
    {
        StartPlayer();
        StopAllCoroutines();
    }
    private void OnDisable()
    {
        CloseThis();
    }
}
}
