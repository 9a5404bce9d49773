/*
 * Base of background jobs: Start runs ThreadFunction on its own thread, Update (polled every frame)
 * reports true once that has finished.
 */
public class ThreadedJob
{
    private readonly object handle = new object();
    private bool isDone;
    private System.Threading.Thread thread;

    public bool IsDone
    {
        get { lock (handle) { return isDone; } }
        set { lock (handle) { isDone = value; } }
    }

    public virtual void Start()
    {
        IsDone = false;
        thread = new System.Threading.Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    public virtual bool Update()
    {
        return IsDone;
    }

    protected virtual void ThreadFunction()
    {
    }

    private void Run()
    {
        ThreadFunction();
        IsDone = true;
    }
}
