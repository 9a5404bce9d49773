/*
 * On a camera: measures how long the camera takes to render (OnPreRender to OnPostRender, in ms)
 * and the frame rate, for the automatic quality selection and the in-game performance report.
 * With autoReset the counters restart every second.
 */
using UnityEngine;
using System.Diagnostics;

public class RenderTimeCollector : MonoBehaviour
{
    public bool autoReset = true;

    [System.NonSerialized] public float fps;
    [System.NonSerialized] public float avgRenderTime;
    [System.NonSerialized] public float renderTimeLowest;

    private readonly Stopwatch watch = new Stopwatch();
    private float renderTimeSum;
    private int renderCount;
    private bool hasLowest;
    private int frames;
    private float frameTime;

    void OnPreRender()
    {
        watch.Reset();
        watch.Start();
    }

    void OnPostRender()
    {
        watch.Stop();
        float ms = (float)watch.Elapsed.TotalMilliseconds;
        renderTimeSum += ms;
        renderCount++;
        avgRenderTime = renderTimeSum / renderCount;
        if (!hasLowest || ms < renderTimeLowest)
        {
            renderTimeLowest = ms;
            hasLowest = true;
        }
    }

    void Update()
    {
        frames++;
        frameTime += Time.unscaledDeltaTime;
        if (autoReset && frameTime >= 1f)
        {
            forceFPSCalc();
            resetFPS();
            reset(false);
        }
    }

    public void reset(bool resetLowest = true)
    {
        renderTimeSum = 0;
        renderCount = 0;
        avgRenderTime = 0;
        if (resetLowest)
        {
            renderTimeLowest = 0;
            hasLowest = false;
        }
    }

    public void resetFPS()
    {
        frames = 0;
        frameTime = 0;
    }

    public void forceFPSCalc()
    {
        if (frameTime > 0)
            fps = frames / frameTime;
    }
}
