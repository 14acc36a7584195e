/*
 * Loads BMP, JPG, GIF and PNG files from disk into Unity textures and sprites. Each folder loader
 * lists the folder once per extension pattern with Directory.GetFiles, reads each file's bytes
 * through getImageByte and decodes them with Texture2D.LoadImage. The loaders differ in what they
 * return: every texture, sprites grouped by file name without extension, or only the sprites whose
 * name matches a given one.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoadImage : MonoBehaviour
{
    /// <summary>
    /// 加载一个文件夹内的所有图片
    /// </summary>
    /// <param name="fileExtension"></param>
    public static List<Texture2D> GetFileAllPictionary(string fileExtension)
    {
        // A null, blank or nonexistent folder gives null rather than an empty list, so callers
        // must check for null.
        if (fileExtension==null|| fileExtension.Trim() == "" )
        {
            return null;
        }
        if (!Directory.Exists(fileExtension))
        {
            return null;
        }
        List<string> filePaths = new List<string>();

        // Patterns are searched one at a time, so results come grouped by extension in this order.
        string[] fileE = "*.BMP|*.JPG|*.GIF|*.PNG".Split('|');
        Debug.Log(fileE.Length);
        for (int j = 0; j < fileE.Length; j++)
        {
            string[] files = Directory.GetFiles(fileExtension, fileE[j]);
            for (int i = 0; i < files.Length; i++)
            {
                filePaths.Add(files[i]);
            }
        }
        //从硬盘新加载图片加载到UI图片框内  
        List<Texture2D> textures = new List<Texture2D>();
        for (int i = 0; i < filePaths.Count; i++)
        {
            // The 0x0 size is only a starting point; LoadImage resizes the texture to the decoded
            // image's dimensions.
            Texture2D texture2d = new Texture2D(0, 0);
            texture2d.LoadImage(getImageByte(filePaths[i]));
            textures.Add(texture2d);
        }
        return textures;
    }
    public static  Dictionary<string, List<Sprite>> GetFileAllPictionaryDIC(string fileExtension)
    {
        List<string> filePaths = new List<string>();

        string[] fileE = "*.BMP|*.JPG|*.GIF|*.PNG".Split('|');
        if (!Directory.Exists(fileExtension))
        {
            Debug.LogError("路径不存在:" + fileExtension);
            return null;
        }
        Dictionary<string,List<Sprite>> datas=new Dictionary<string, List<Sprite>>();
        for (int j = 0; j < fileE.Length; j++)
        {
            string[] files = Directory.GetFiles(fileExtension, fileE[j]);
            for (int i = 0; i < files.Length; i++)
            {
                // The key is the text after the last backslash or slash, cut at the first dot. For
                // example, a path ending in door.v2.png gives the key door, and door.png and
                // door.jpg land in the same list.
                string[] fileNams1 = files[i].Split('\\');//根据文件名指定输出的内容  
                string[] fileNames2 = fileNams1[fileNams1.Length - 1].Split('/');//根据文件名指定输出的内容  
                string[] namess = fileNames2[fileNames2.Length - 1].Split('.');//根据文件名指定输出的内容  
                string key = namess.Length > 0 ? namess[0] : null;
                if (key != null && !datas.ContainsKey(key))
                {
                    datas.Add(key, new List<Sprite>());
                }
                datas[key].Add(LoadPictureToSp(files[i],key));
            }
        }
        return datas;
    }

    /// <summary>
    /// 将图片加载为Sprite
    /// </summary>
    /// <param name="filePaths"></param>
    /// <param name="spName"></param>
    /// <returns></returns>
    public static Sprite LoadPictureToSp(string filePaths,string spName="")
    {
        Texture2D texture2d = new Texture2D(0, 0);
        // A missing file logs an error and returns null instead of a sprite.
        if (!File.Exists(filePaths))
        {
            Debug.LogError("文件缺失：" + filePaths);
            return null;
        }
        texture2d.LoadImage(getImageByte(filePaths));
        // The rect covers the whole decoded texture, and Vector2.zero puts the pivot at the
        // bottom-left corner.
        Sprite sprite= Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), Vector2.zero);
        sprite.name = spName;
        return sprite;
    }

    /// <summary>
    /// Wraps an existing texture in a full-size sprite with a bottom-left pivot; null in gives null
    /// out.
    /// </summary>
    public static Sprite Texture2DToSprite( Texture2D tx)
    {
        if (tx != null)
        {
          return  Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), Vector2.zero);

        }
        return null;
    }
    /// <summary>
    /// 加载指定名字的图片
    /// （文件路径、文件名字） 图片名字没有后缀
    /// </summary>
    /// <param name="fileExtension"></param>
    /// <param name="fileName"></param>
    public static List<Sprite> GetFileOnePictionary(string fileExtension, string fileName)
    {
        Debug.Log("加载路径：" + fileExtension);
        List<string> filePaths = new List<string>();

        string[] fileE = "*.BMP|*.JPG|*.GIF|*.PNG".Split('|');
        Debug.Log(fileE.Length);
        if (!Directory.Exists(fileExtension))
        {
            Debug.LogError("路径不存在:" + fileExtension);
            return null;
        }
        for (int j = 0; j < fileE.Length; j++)
        {
            string[] files = Directory.GetFiles(fileExtension, fileE[j]);
            for (int i = 0; i < files.Length; i++)
            {
                Debug.Log(files[i] + "/" + fileName.Trim());
                // The name is extracted twice, once after the last backslash and once after the
                // last slash, each cut at the first dot and trimmed. Whichever separator ends the
                // path therefore yields the bare name, so for C:/img\door.png the backslash pass
                // produces door.
                string[] fileNams1 = files[i].Split('\\');//根据文件名指定输出的内容  
                string[] fileNameis2= fileNams1[fileNams1.Length - 1].Split('.');//根据文件名指定输出的内容
                if (fileNameis2[0].Trim()==fileName.Trim())
                {
                    filePaths.Add(files[i]);
                }
                string[] fileNames1 = files[i].Split('/');//根据文件名指定输出的内容  
                string[] fileNameis1 = fileNames1[fileNames1.Length - 1].Split('.');//根据文件名指定输出的内容
                if (fileNameis1[0].Trim() == fileName.Trim())
                {
                    filePaths.Add(files[i]);
                }
            }
        }
        //从硬盘新加载图片加载到UI图片框内  
        List<Sprite> textures = new List<Sprite>();
        for (int i = 0; i < filePaths.Count; i++)
        {
            Texture2D texture2d = new Texture2D(0, 0);
            // A listed file that no longer exists is logged and skipped instead of ending the
            // whole load.
            if (!File.Exists(filePaths[i]))
            {
                Debug.LogError("文件缺失：" + filePaths[i]);
                continue;
            }
            Debug.Log("加载：" + filePaths[i]);
            texture2d.LoadImage(getImageByte(filePaths[i]));
            Debug.Log(texture2d.width+"  "+ texture2d.height);
            textures.Add(Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), Vector2.zero));
        }
        return textures;
    }

    /// <summary>
    /// Reads the whole file into one array; FileShare.ReadWrite lets the open succeed while another
    /// process still has the file open for writing.
    /// </summary>
    private static byte[] getImageByte(string imagePath)
    {
        FileStream files = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        byte[] imgByte = new byte[files.Length];
        files.Read(imgByte, 0, imgByte.Length);
        files.Close();
        return imgByte;
    }
}
