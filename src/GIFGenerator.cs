/*
 * Collects Unity textures with per-frame delays and, in the Finish coroutine, copies them one
 * frame per Unity frame into an ImageSharp image saved as a GIF. Progress goes to the progress
 * callback and the outcome to complete as (failed, error message or path). Cancel sets a flag that
 * Finish checks after each yield, and it destroys the textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

public class GIFGenerator
{
    public enum GIFRepeat
    {
        NONE,
        REPEAT
    }

    private readonly string FilePath;
    private readonly GIFRepeat Repeat;
    private readonly List<Texture2D> Frames = new List<Texture2D>();
    private readonly List<int> Delays = new List<int>();
    private bool Canceled;

    public GIFGenerator(string path, int defaultDelay, GIFRepeat repeat)
    {
        FilePath = path;
        Repeat = repeat;
    }

    public void AddFrame(Texture2D texture, int delay)
    {
        Frames.Add(texture);
        Delays.Add(delay);
    }

    public Texture2D[] GetFrames()
    {
        return Frames.ToArray();
    }

    public void Destroy()
    {
        foreach (Texture2D frame in Frames)
            UnityEngine.Object.Destroy(frame);

        Frames.Clear();
        Delays.Clear();
    }

    public IEnumerator Cancel()
    {
        Canceled = true;
        Destroy();
        yield return null;
    }

    public IEnumerator Finish(Action<float> progress, Action<bool, string> complete)
    {
        // Finish needs at least one frame; the image starts with a blank frame of the first
        // texture's size, which is removed after the loop.
        Image<Rgba32> image = new Image<Rgba32>(Frames[0].width, Frames[0].height);
        image.Metadata.GetGifMetadata().RepeatCount = (ushort)(Repeat == GIFRepeat.REPEAT ? 0 : 1);

        for (int i = 0; i < Frames.Count; i++)
        {
            Color32[] pixels = Frames[i].GetPixels32();
            int width = Frames[i].width;
            int height = Frames[i].height;
            Rgba32[] data = new Rgba32[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Unity's pixel rows start at the bottom, so rows are flipped: with height 4,
                    // GIF row 0 reads texture row 3.
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    data[y * width + x] = new Rgba32(c.r, c.g, c.b, c.a);
                }
            }

            ImageFrame<Rgba32> frame = image.Frames.AddFrame(data);
            // GIF delays count hundredths of a second, so a delay of 250 becomes 25.
            frame.Metadata.GetGifMetadata().FrameDelay = Delays[i] / 10;

            // Dividing by Count + 1 holds 100 back for the save: 3 frames report 25, 50 and 75.
            progress(100f * (i + 1) / (Frames.Count + 1));
            yield return null;

            if (Canceled)
            {
                image.Dispose();
                yield break;
            }
        }

        image.Frames.RemoveFrame(0);

        string error = null;
        try
        {
            image.SaveAsGif(FilePath, new GifEncoder { ColorTableMode = GifColorTableMode.Local });
        }
        catch (Exception e)
        {
            error = e.Message;
        }
        image.Dispose();

        progress(100);
        complete(error != null, error ?? FilePath);
    }
}
