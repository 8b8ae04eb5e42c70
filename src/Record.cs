using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Sdcb.SimdCodecs.Gif;
using UnityEngine;

/// <summary>
/// Keeps the last seconds of the match as small frames and, at the end, saves them as an animated
/// GIF (gifPath) and hands them to the preview.
/// </summary>
public class Record : MonoBehaviour
{
    // The GIF saved last; FBManager posts it.
    public static string gifPath;

    public int width = 108;
    public int height = 192;
    public int frameRate = 10;
    public float seconds = 3f;

    Queue<Texture2D> frames = new Queue<Texture2D>();
    Coroutine capture;

    void Start()
    {
        capture = StartCoroutine(Capture());
    }

    IEnumerator Capture()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f / frameRate);
            yield return new WaitForEndOfFrame();
            CaptureFrame();
        }
    }

    // Pixels are read once the frame is drawn; the oldest frame drops out past the kept seconds.
    void CaptureFrame()
    {
        Texture2D tex = new Texture2D(width, height);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        frames.Enqueue(tex);
        if (frames.Count > seconds * frameRate)
        {
            Destroy(frames.Dequeue());
        }
    }

    public void SaveGIF()
    {
        StopCoroutine(capture);
        StartCoroutine(Save());
    }

    IEnumerator Save()
    {
        UIController ui = GameController.instance.uiControl;
        ui.ShowProgressPanel();
        // The last frame is taken here, so there is always one to save.
        yield return new WaitForEndOfFrame();
        CaptureFrame();

        List<GifAnimationFrame> gifFrames = new List<GifAnimationFrame>();
        foreach (Texture2D tex in frames)
        {
            gifFrames.Add(new GifAnimationFrame(ToRGB(tex), TimeSpan.FromSeconds(1.0 / frameRate)));
            ui.UpdateProgress(0.9f * gifFrames.Count / frames.Count, "Saving GIF");
            yield return null;
        }
        gifPath = Path.Combine(Application.persistentDataPath, "replay.gif");
        File.WriteAllBytes(gifPath, GifEncoder.EncodeAnimation(gifFrames, width, height, 3, new GifEncodeOptions { LoopCount = 0 }));
        ui.UpdateProgress(1f, "GIF saved");
        yield return null;
        ui.HideProgressPanel();

        ui.gifRndTexArr.Clear();
        ui.gifRndTexArr.AddRange(frames);
        if (ui.showGIFBool)
        {
            ui.ShowGIF();
        }
    }

    // Texture rows run bottom-up, GIF rows top-down.
    byte[] ToRGB(Texture2D tex)
    {
        Color32[] pixels = tex.GetPixels32();
        byte[] rgb = new byte[width * height * 3];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color32 c = pixels[(height - 1 - y) * width + x];
                int i = (y * width + x) * 3;
                rgb[i] = c.r;
                rgb[i + 1] = c.g;
                rgb[i + 2] = c.b;
            }
        }
        return rgb;
    }
}
