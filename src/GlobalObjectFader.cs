/*
 * Fades renderers out over a set time and then hands each finished object to a callback, which by
 * default destroys it. Callers queue a job with addFadeJob, and each job takes the renderer's
 * material array when it is created. Every frame, Update walks the job list backwards and lowers
 * the alpha of each material that has a _Color property. Jobs whose target is gone, or whose fade
 * has reached zero, are removed in that same pass. Awake must run before any job is added, because
 * it creates the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalObjectFader : MonoBehaviour
{
    public delegate void DelegateOnDone(Transform target);

    /// <summary>
    /// One queued fade: currFade starts at 1 and falls linearly toward 0 over FadeTime seconds.
    /// </summary>
    private class FadeJob
    {
        public DelegateOnDone OnDone;
        public Transform Target;
        public float FadeTime;
        public float currFade = 1;

        public Material[] materials;

        public FadeJob(Transform Target, float FadeTime, DelegateOnDone OnDone)
        {
            this.Target     = Target;
            this.FadeTime   = FadeTime;
            this.OnDone     = OnDone;

            // The target must carry a Renderer. Renderer.materials hands back per-renderer
            // material instances, so fading changes only this object.
            materials = Target.GetComponent<Renderer>().materials;
        }
    }



    private List<FadeJob> listJobs;
    /// <summary>
    /// Kept in step with listJobs.Count; Update starts its loop at numJobs - 1.
    /// </summary>
    private int numJobs = 0;

    public void addFadeJob(Transform target, float fadeTime, DelegateOnDone onDone)
    {
            FadeJob task = new FadeJob(target, fadeTime, onDone);
            listJobs.Add(task);
            numJobs++;

    }
    public void addFadeJob(Transform target, float fadeTime)
    {
        FadeJob task = new FadeJob(target, fadeTime, defaultOnDone);
        listJobs.Add(task);
        numJobs++;

    }
    void Awake()
    {
        listJobs = new List<FadeJob>(10);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        //iterate the tasks.  Remove if needed
        for (int i = numJobs - 1; i >= 0; i--)
        {
            // Walking from the end lets RemoveAt(i) drop a job without shifting the jobs still to
            // be visited this frame.
            FadeJob task = listJobs[i];

            if (task.Target == null)
            {
                for (int j = 0; j < task.materials.Length; j++) Destroy(task.materials[j]);
                listJobs.RemoveAt(i);
                numJobs--;
                continue;
            }

            //process
            task.currFade -= 1.0f * (dt / task.FadeTime);

            // Example: with FadeTime 2 s at 60 fps, currFade drops by about 0.0083 per frame and
            // reaches 0 after about 120 frames.
            if (task.currFade > 0)
            {
                for (int j = 0; j < task.materials.Length; j++)
                {
                    try
                    {
                        if (task.materials[j].HasProperty("_Color"))
                        {
                            // Only alpha is rewritten, keeping the current RGB. The try/catch
                            // swallows a failure on one material so the others still fade.
                            task.materials[j].color = new Color(task.materials[j].color.r, task.materials[j].color.g, task.materials[j].color.b, task.currFade);
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Disable the renderer to make in invisible until its destroyed.
                task.Target.GetComponent<Renderer>().enabled = false;

                //remove
                task.OnDone(task.Target);
                // Only on the default-callback path are the material instances destroyed here,
                // because that callback also destroys the GameObject; with a custom callback the
                // materials stay alive.
                if (task.OnDone == defaultOnDone)
                {
                    for (int j = 0; j < task.materials.Length; j++) Destroy(task.materials[j]);
                }
                listJobs.RemoveAt(i);
                numJobs--;
            }
        }

    }


    /// <summary>
    /// End-of-fade action used by the two-argument addFadeJob: destroys the faded GameObject.
    /// </summary>
    void defaultOnDone(Transform target)
    {
        Destroy(target.gameObject);
    }
}
