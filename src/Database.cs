/*
 * Runs SQLite statements on a background thread for callers on Unity's main thread. Callers queue
 * a Job or a Job[] with executeAsync. threadFunc opens the database and then, every 500 ms, moves
 * the waiting lists into private check lists under their locks. Each job is run, marked done and
 * moved to listJobsDone, which getFinishedJobs drains. Ids up to idMultistageEnd go to the
 * subclass's executeMultistage, while larger ids run their statement directly. execute runs jobs
 * at once on the caller's thread and also calls namedJobFinished for ids below idNamedEnd.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

public abstract class Database : MonoBehaviour {

  public const int idMultistageEnd = 10000;
  public const int idNamedEnd = 20000;
  private const int threadSleepMillis = 500;
  public sealed class Job {
    /// <summary>
    /// Constructor ids start at 20001, above both bounds, so such jobs run their statement directly
    /// unless the caller overwrites id. Ids 1 to 10000 select the multistage path, and 10001 to
    /// 19999 also reach namedJobFinished in execute.
    /// </summary>
    private static int idCounter = idNamedEnd;
    public bool errors;
    public string statement;
    public List<object> binds;
    /// <summary>
    /// Null marks a non-select; a non-null list makes the job a select and is passed to
    /// executeSelect.
    /// </summary>
    public List<object[]> results;
    public byte done;
    public int id;
    public object customData;
    /// <summary>
    /// Works as a flag: any non-zero value asks for sqlite3_last_insert_rowid after the statement,
    /// which then replaces it.
    /// </summary>
    public long rowid;

    public Job() {
      Job.idCounter++;
      this.id = Job.idCounter;
      errors = false;
      done = 0;
      rowid = 0;
      binds = null;
      results = null;
    }

    /// <summary>
    /// A job finalized before it ever ran is executed on the current _instance at that point.
    /// </summary>
    ~Job() {
      if (done == 0) {
        Database dbInstance = Database._instance;
        if (dbInstance != null) {
          dbInstance.execute(this);
        }
      }
    }
  }

  protected Thread dbThread;

  [System.NonSerialized]
  public SQLite db;
  protected string filepath;
  protected bool runThread = true;

  [System.NonSerialized]
  public bool startupDone;
  [System.NonSerialized]
  public int startupError;

  protected List<Job> listJobsWaiting = new List<Job>(10);
  protected List<Job[]> listJobsWaiting_transaction = new List<Job[]>(3);
  protected List<Job> listJobsDone = new List<Job>(10);
  private List<Job> listCheckJobs = new List<Job>(10);
  private List<Job[]> listCheckJobs_transaction = new List<Job[]>(3);

  public static Database _instance;

  /// <summary>
  /// Also counts listJobsDone, so this stays false until getFinishedJobs collects the finished
  /// jobs.
  /// </summary>
  public bool allJobsDone {
    get {
      int numJobs = this.listJobsWaiting.Count + this.listJobsWaiting_transaction.Count + this.listCheckJobs.Count + this.listCheckJobs_transaction.Count + this.listJobsDone.Count;
      return numJobs == 0;
    }
  }

  /// <summary>
  /// Ignores listJobsDone, so it turns true once queued work has been executed and the check lists
  /// are cleared.
  /// </summary>
  public bool allWritesDone {
    get {
      int numJobs = this.listJobsWaiting.Count + this.listJobsWaiting_transaction.Count + this.listCheckJobs.Count + this.listCheckJobs_transaction.Count;
      return numJobs == 0;
    }
  }

  /// <summary>
  /// Stops the loop and waits up to 5000 ms for the current pass before aborting the thread. It
  /// then closes the database and calls the subclass's quitting.
  /// </summary>
  public void OnApplicationQuit() {
    this.runThread = false;
    if (dbThread != null && this.dbThread.IsAlive) {
      if (!dbThread.Join(5000)) {
        dbThread.Abort();
      }
    }
    if (db != null) {
      db.close();
    }

    quitting();
  }

  public void getFinishedJobs(ref List<Job> list) {
    // The unlocked count check skips the lock when nothing has finished; finished jobs are
    // appended to the caller's list.
    if (this.listJobsDone.Count == 0) {
      return;
    }
    lock (this.listJobsDone) {
      list.AddRange(this.listJobsDone);
      this.listJobsDone.Clear();
    }
  }

  public void executeAsync(Job job) {
    lock (this.listJobsWaiting) {
      this.listJobsWaiting.Add(job);
    }
  }

  public void executeAsync(Job[] jobs) {
    lock (this.listJobsWaiting_transaction) {
      this.listJobsWaiting_transaction.Add(jobs);
    }
  }

  /// <summary>
  /// Runs one job on the calling thread; done is set only after errors, rowid and results are
  /// filled.
  /// </summary>
  public void execute(Job job) {
    // core operations the db supports (start at 10001)
    if (job.id > idMultistageEnd) {
      if (job.results == null) {
        job.errors = !db.executeNonSelect(job.statement, ref job.binds);
      }
      else {
        job.errors = !this.db.executeSelect(job.statement, ref job.binds, ref job.results);
      }
      if (job.rowid != 0) {
        job.rowid = SQLite.sqlite3_last_insert_rowid(this.db._conn);
      }
      if (job.id < idNamedEnd) {
        this.namedJobFinished(ref job);
      }
    }
    else {
      // multi-stage Jobs (start at 1)
      this.executeMultistage(job);
    }
    job.done = 1;
  }

  public void execute(Job[] jobs) {
    // Holds db.myLock across the whole array and uses the _noLock calls, so the jobs of the array
    // run in order under one hold of the lock.
    lock (this.db.myLock) {
      int iterateCount = jobs.Length;
      for (int i = 0; i < iterateCount; i++) {
        Job job = jobs[i];
        // core operations the db supports (start at 10001)
        if (job.id > idMultistageEnd) {
          if (job.results == null) {
            job.errors = !db.executeNonSelect_noLock(job.statement, ref job.binds);
          }
          else {
            job.errors = !db.executeSelect_noLock(job.statement, ref job.binds, ref job.results);
          }
          if (job.rowid != 0) {
            job.rowid = SQLite.sqlite3_last_insert_rowid(this.db._conn);
          }
          if (job.id < idNamedEnd) {
            this.namedJobFinished(ref job);
          }
        }
        else {
          // multi-stage Jobs (start at 1)
          this.executeMultistage(job);
        }
        job.done = 1;
      }
    }
  }

  protected abstract bool openDatabase();
  protected abstract void executeMultistage(Job job);
  protected abstract void namedJobFinished(ref Job job);

  protected abstract string idToString(int id);
  public abstract void quitting();

  protected void threadFunc() {
    // If opening fails, startupDone is still set so waiters stop waiting, and startupError keeps
    // its previous value.
    if (!openDatabase()) {
      //critical error, rest of this will fail as well
      this.startupDone = true;
      return;
    }

    this.startupDone = true;
    this.startupError = 0;

    // After runThread turns false during a sleep, one more pass runs before the break, so jobs
    // queued before quitting still execute.
    while (true) {
      this.threadFunc_checkJobs();

      if (runThread) {
        Thread.Sleep(threadSleepMillis);
      }
      else {
        break;
      }
    }
  }

  private void threadFunc_checkJobs() {
    // These counts are read without locks only to decide whether to lock; they are read again
    // under the lock because jobs may have been added in between.
    int transactionJobsCount = this.listJobsWaiting_transaction.Count;
    int normalJobsCount = this.listJobsWaiting.Count;
    int totalJobCount = 0;

    if (normalJobsCount != 0) {
      lock (this.listJobsWaiting) {
        normalJobsCount = this.listJobsWaiting.Count;
        this.listCheckJobs.AddRange(this.listJobsWaiting);
        this.listJobsWaiting.Clear();
      }
    }

    if (transactionJobsCount != 0) {
      lock (this.listJobsWaiting_transaction) {
        transactionJobsCount = this.listJobsWaiting_transaction.Count;
        this.listCheckJobs_transaction.AddRange(this.listJobsWaiting_transaction);
        this.listJobsWaiting_transaction.Clear();
      }
    }

    if (normalJobsCount == 0 && transactionJobsCount == 0) {
      return;
    }

    // Transaction arrays run before single jobs. Each array holds db.myLock while all its jobs run
    // and while it is added to listJobsDone.
    for (int i = 0; i < transactionJobsCount; i++) {
      lock (db.myLock) {
        Job[] job = this.listCheckJobs_transaction[i];
        int iterateCount = job.Length;
        for (int n = 0; n < iterateCount; n++) {
          Job subJob = job[n];
          {
            totalJobCount++;
            if (subJob.id > idMultistageEnd) {
              if (subJob.results == null) {
                subJob.errors = !db.executeNonSelect_noLock(subJob.statement, ref subJob.binds);
              }
              else {
                subJob.errors = !db.executeSelect_noLock(subJob.statement, ref subJob.binds, ref subJob.results);
              }
              if (subJob.rowid != 0) {
                subJob.rowid = SQLite.sqlite3_last_insert_rowid(db._conn);
              }
            }
            else {
              executeMultistage(subJob);
            }
            subJob.done = 1;
          }
        }
        lock (this.listJobsDone) {
          this.listJobsDone.AddRange(job);
        }
      }
    }
    this.listCheckJobs_transaction.Clear();

    for (int i = 0; i < normalJobsCount; i++) {
      Job job = this.listCheckJobs[i];
      totalJobCount++;

      // Direct statements use the locking calls, while multistage jobs take db.myLock around the
      // subclass call.
      if (job.id > idMultistageEnd) {
        if (job.results == null) {
          job.errors = !db.executeNonSelect(job.statement, ref job.binds);
        }
        else {
          job.errors = !db.executeSelect(job.statement, ref job.binds, ref job.results);
        }
        if (job.rowid != 0) {
          job.rowid = SQLite.sqlite3_last_insert_rowid(this.db._conn);
        }
      }
      else {
        lock (this.db.myLock) {
          this.executeMultistage(job);
        }
      }
      job.done = 1;
      lock (this.listJobsDone) {
        this.listJobsDone.Add(job);
      }
    }
    this.listCheckJobs.Clear();
  }
}
