/*
 * Downloads an image from a URL with UnityWebRequestTexture and copies the downloaded texture's
 * pixels into a new Texture2D, updating its mipmaps. It stores that copy in LocalCacheMgr under
 * the URL and returns it wrapped in a Sprite pivoted at the bottom-left corner. A null or empty
 * URL returns null, and a failed request logs the error and returns null.
 */
using SyvoZo;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;

public class ImageTools
{
    public static async Task<Sprite> GetImage(string url = "")
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }
        
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        await request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture2d = new Texture2D(((DownloadHandlerTexture)request.downloadHandler).texture.width, ((DownloadHandlerTexture)request.downloadHandler).texture.height);
            texture2d.SetPixels(((DownloadHandlerTexture)request.downloadHandler).texture.GetPixels());
            texture2d.Apply(true, false);

            LocalCacheMgr.Singleton.SetTexture(url, texture2d);
            return Sprite.Create(
                texture2d,
                new Rect(0, 0, texture2d.width, texture2d.height), Vector2.zero);
        }
        else
        {
            Debug.Log(request.error);
            return null;
        }
    }
}
