/*
 * Downloads images from URLs into UI Images or into this object's renderer, and encodes textures
 * to JPEG or PNG to post them to a URL as a multipart form. Each network operation runs as a
 * coroutine on the singleton and waits on a WWW request. Errors are logged rather than thrown.
 * Before an upload, UpdateImageType picks the encoding from the requested type or from the file
 * name's extension. UpdateImageFileName then makes the name's extension match that encoding; it
 * must run second because it uses the type the first call resolved.
 */
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class MyLoader : Singleton<MyLoader>
{
    public enum E_UPLOAD_IMAGE
    {
        NONE = 0,
        JPG,
        PNG
    };

    public MyLoader()
    {
    }

    /// <summary>
    /// Returns at once; the picture appears on target once the download finishes, and a null url
    /// does nothing.
    /// </summary>
    public void UrlImageLoad(GameObject target, string url)
    {
        StartCoroutine(StartUrlImageLoad(target, url));
    }

    IEnumerator StartUrlImageLoad(GameObject target, string url)
    {
        if (null == url)
        {
            yield break;
        }

        using (WWW www = new WWW(url))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("StartUrlImageLoad Error: " + url + " : " + www.error);
            }
            else
            {
                // An Image is added to target if it has none, so any GameObject can receive the
                // picture.
                Image img = target.GetComponent<Image>();
                if (null == img)
                {
                    img = target.AddComponent<Image>();
                }

                // The 1×1 texture is only a holder; LoadImageIntoTexture replaces its size and
                // pixels with the downloaded image.
                Texture2D texture = new Texture2D(1, 1);
                www.LoadImageIntoTexture(texture);
                // The sprite covers the whole texture with a centred pivot, and SetNativeSize
                // sizes the Image to the texture's pixel size.
                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                img.SetNativeSize();
            }
        }
    }

    /// <summary>
    /// Puts the downloaded texture on the main texture of this object's own Renderer material; a
    /// null url does nothing.
    /// </summary>
    IEnumerator StartUrlRendererLoad(string url)
    {
        if (null == url)
        {
            yield break;
        }

        using (WWW www = new WWW(url))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("StartUrlRendererLoad Error: " + url + " : " + www.error);
            }
            else
            {
                Renderer renderer = GetComponent<Renderer>();

                renderer.material.mainTexture = www.texture;
            }
        }
    }

    /// <summary>
    /// Returns at once, and the upload's outcome is only written to the log. texture and
    /// target_file_name must not be null.
    /// </summary>
    public void UrlImageUpLoad(string url, Texture2D texture, string target_file_name, E_UPLOAD_IMAGE upload_image_type = E_UPLOAD_IMAGE.NONE)
    {
        StartCoroutine(StartUrlImageUpLoad(url, texture, target_file_name, upload_image_type));
    }

    IEnumerator StartUrlImageUpLoad(string uploadUrl, Texture2D texture, string target_file_name, E_UPLOAD_IMAGE upload_image_type = E_UPLOAD_IMAGE.NONE)
    {

        // The name is trimmed first so surrounding spaces do not hide the extension. For example,
        // " shot.PNG " with NONE becomes "shot.PNG", resolves to PNG and keeps that name.
        target_file_name = target_file_name.Trim();
        upload_image_type = UpdateImageType(upload_image_type, target_file_name);
        target_file_name = UpdateImageFileName(upload_image_type, target_file_name);


        byte[] bytes;
        // Any type other than PNG is encoded as JPEG, and the content type below follows the same
        // rule, so the encoding and the declared type always agree.
        if (upload_image_type == E_UPLOAD_IMAGE.JPG)
            bytes = texture.EncodeToJPG();
        else if (upload_image_type == E_UPLOAD_IMAGE.PNG)
            bytes = texture.EncodeToPNG();
        else
            bytes = texture.EncodeToJPG();


        string image_type;
        if (upload_image_type == E_UPLOAD_IMAGE.JPG)
            image_type = "image/jpeg";
        else if (upload_image_type == E_UPLOAD_IMAGE.PNG)
            image_type = "image/png";
        else
            image_type = "image/jpeg";

        WWWForm form = new WWWForm();
        // The form carries the current frame count as a text field beside the image part named
        // "file".
        form.AddField("FrameCount", Time.frameCount.ToString());
        form.AddBinaryData("file", bytes, target_file_name, image_type);

        using (WWW www = new WWW(uploadUrl, form))
        {
            // Wait until the upload is done
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("StartUrlImageUpLoad Error: " + uploadUrl + " : " + www.error);
            }
            else
            {
                Debug.Log("Finished Uploading Image: " + www.text);
            }
        }
    }
    /// <summary>
    /// Follows the same steps as StartUrlImageUpLoad, from cleaning up the name to posting the
    /// form, and writes the same log lines.
    /// </summary>
    IEnumerator StartUrlFileUpLoad(string uploadUrl, Texture2D texture, string target_file_name, E_UPLOAD_IMAGE upload_image_type = E_UPLOAD_IMAGE.NONE)
    {
        string local_file_name = string.Empty;
        string source_url = "file:///" + local_file_name;

        target_file_name = target_file_name.Trim();
        upload_image_type = UpdateImageType(upload_image_type, target_file_name);
        target_file_name = UpdateImageFileName(upload_image_type, target_file_name);


        byte[] bytes;
        if (upload_image_type == E_UPLOAD_IMAGE.JPG)
            bytes = texture.EncodeToJPG();
        else if (upload_image_type == E_UPLOAD_IMAGE.PNG)
            bytes = texture.EncodeToPNG();
        else
            bytes = texture.EncodeToJPG();


        string image_type;
        if (upload_image_type == E_UPLOAD_IMAGE.JPG)
            image_type = "image/jpeg";
        else if (upload_image_type == E_UPLOAD_IMAGE.PNG)
            image_type = "image/png";
        else
            image_type = "image/jpeg";

        WWWForm form = new WWWForm();
        form.AddField("FrameCount", Time.frameCount.ToString());
        form.AddBinaryData("file", bytes, target_file_name, image_type);

        using (WWW www = new WWW(uploadUrl, form))
        {
            // Wait until the upload is done
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("StartUrlImageUpLoad Error: " + uploadUrl + " : " + www.error);
            }
            else
            {
                Debug.Log("Finished Uploading Image: " + www.text);
            }
        }
    }

    /// <summary>
    /// Waits for the end of the frame so the finished render is in the screen buffer, then copies
    /// the whole screen into a new ARGB32 texture.
    /// </summary>
    IEnumerator ImageScreenShot()
    {
        // We should only read the screen buffer after rendering is complete
        yield return new WaitForEndOfFrame();

        // Create a texture the size of the screen, ARGB32 format
        int width = Screen.width;
        int height = Screen.height;
        Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);

        // Read screen contents into the texture
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
    }

    /// <summary>
    /// Only NONE is resolved, and an explicit JPG or PNG is returned unchanged. The extension is
    /// compared without regard to case, and an unknown or missing extension gives JPG, so the
    /// result is never NONE.
    /// </summary>
    E_UPLOAD_IMAGE UpdateImageType(E_UPLOAD_IMAGE upload_image_type, string target_file_name)
    {
        if (upload_image_type == E_UPLOAD_IMAGE.NONE)
        {
            bool has_ext = Path.HasExtension(target_file_name);
            if (has_ext)
            {
                string ext = Path.GetExtension(target_file_name); // Will return: “.cs” 
                // Drops the leading dot so the text can be compared directly with "jpg" and "png".
                ext = ext.Substring(ext.IndexOf(".") + 1);
                if (ext.Equals("jpg", System.StringComparison.OrdinalIgnoreCase))
                {
                    upload_image_type = E_UPLOAD_IMAGE.JPG;
                }
                else if (ext.Equals("png", System.StringComparison.OrdinalIgnoreCase))
                {
                    upload_image_type = E_UPLOAD_IMAGE.PNG;
                }
                else
                {
                    upload_image_type = E_UPLOAD_IMAGE.JPG;
                }
            }
            else
            {
                upload_image_type = E_UPLOAD_IMAGE.JPG;
            }
        }

        return upload_image_type;
    }

    /// <summary>
    /// Makes the name's extension match the type and leaves the rest of the name as it is. For
    /// example, "shot.png" with JPG becomes "shot.jpg", and "shot.bmp" with PNG becomes
    /// "shot.bmp.png", because an unknown extension is kept and the new one is appended.
    /// </summary>
    string UpdateImageFileName(E_UPLOAD_IMAGE upload_image_type, string target_file_name)
    {
        if (upload_image_type == E_UPLOAD_IMAGE.NONE)
        {
            bool has_ext = Path.HasExtension(target_file_name);
            if (has_ext)
            {
                string ext = Path.GetExtension(target_file_name); // Will return: “.cs” 
                ext = ext.Substring(ext.IndexOf(".") + 1);
                if (ext.Equals("jpg", System.StringComparison.OrdinalIgnoreCase))
                {
                }
                else if (ext.Equals("png", System.StringComparison.OrdinalIgnoreCase))
                {
                }
                else
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, ".jpg");
                }
            }
            else
            {
                // Path.HasExtension is false for a name ending in a period, so "shot." only needs
                // the letters added and becomes "shot.jpg". The name must hold at least one
                // character here, since its last character is read.
                if (target_file_name[target_file_name.Length - 1].Equals('.'))
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, "jpg");
                }
                else
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, ".jpg");
                }
            }
        }
        else if (upload_image_type == E_UPLOAD_IMAGE.JPG)
        {
            bool has_ext = Path.HasExtension(target_file_name);
            if (has_ext)
            {
                string ext = Path.GetExtension(target_file_name); // Will return: “.cs” 
                ext = ext.Substring(ext.IndexOf(".") + 1);

                if (ext.Equals("jpg", System.StringComparison.OrdinalIgnoreCase))
                {
                }
                else if (ext.Equals("png", System.StringComparison.OrdinalIgnoreCase))
                {
                    // The pattern is anchored at the end and ignores case, so only a final ".png"
                    // or ".PNG" is swapped.
                    target_file_name = Regex.Replace(target_file_name, "\\.png$", ".jpg", RegexOptions.IgnoreCase);
                }
                else
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, ".jpg");
                }
            }
            else
            {
                if (target_file_name[target_file_name.Length - 1].Equals('.'))
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, "jpg");
                }
                else
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, ".jpg");
                }
            }
        }
        else if (upload_image_type == E_UPLOAD_IMAGE.PNG)
        {
            bool has_ext = Path.HasExtension(target_file_name);
            if (has_ext)
            {
                string ext = Path.GetExtension(target_file_name); // Will return: “.cs” 
                ext = ext.Substring(ext.IndexOf(".") + 1);

                if (ext.Equals("jpg", System.StringComparison.OrdinalIgnoreCase))
                {
                    // The same anchored swap in the other direction, so "photo.JPG" becomes
                    // "photo.png".
                    target_file_name = Regex.Replace(target_file_name, "\\.jpg$", ".png", RegexOptions.IgnoreCase);
                }
                else if (ext.Equals("png", System.StringComparison.OrdinalIgnoreCase))
                {

                }
                else
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, ".png");
                }
            }
            else
            {
                if (target_file_name[target_file_name.Length - 1].Equals('.'))
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, "png");
                }
                else
                {
                    target_file_name = target_file_name.Insert(target_file_name.Length, ".png");
                }
            }
        }

        return target_file_name;
    }
}
