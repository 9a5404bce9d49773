/*
 * Resolves host names on background threads. Each Lookup starts its own thread in its constructor.
 * That thread records start and end ticks, calls Dns.GetHostEntry, and keeps the first IPv4 and
 * the first IPv6 address that checkIsIpBad does not reject. DNSLookup keeps pending lookups in a
 * list. Callers start one with startLookup and then poll getFinishedLookup, which hands back the
 * first finished lookup and drops it from the list.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System;
using System.Collections.Generic;

public class DNSLookup {
  public class Lookup {
    /// <summary>
    /// Shared counter: the first Lookup gets ID 1, the next 2, and so on; startLookup returns this
    /// ID so the caller can match results.
    /// </summary>
    private static int instanceID = 1;
    private string dns;
    private string IPv4;
    private string IPv6;
    private long ticksStart;
    private long ticksEnd;
    private Thread m_thread;
    private bool m_done;
    private int myInstanceID;

    public Lookup(string dns) {
      this.dns = dns;
      myInstanceID = instanceID++;
      m_thread = new Thread(threadFunc);
      m_thread.Start();
    }
    /// <summary>
    /// Returns empty until the thread sets m_done. After that it can still be null if no acceptable
    /// IPv4 address was found or the resolve threw.
    /// </summary>
    public string getIP() {
      if (!m_done) {
        return string.Empty;
      }
      return this.IPv4;
    }
    public string getIPv6() {
      if (!m_done) {
        return string.Empty;
      }
      return this.IPv6;
    }
    public int getInstanceID() {
      return this.myInstanceID;
    }
    /// <summary>
    /// While the lookup runs, this measures against the current time; once done, against ticksEnd,
    /// so the value stops growing. A difference of 25,000,000 ticks gives 2500 ms.
    /// </summary>
    public long elapsed_ms() {
      long referenceTicks = m_done ? this.ticksEnd : DateTime.UtcNow.Ticks;
      return (referenceTicks - this.ticksStart) / TimeSpan.TicksPerMillisecond;
    }
    public bool isDone() {
      return m_done;
    }
    private void threadFunc() {
      this.ticksStart = DateTime.UtcNow.Ticks;
      try {
        IPHostEntry entry = Dns.GetHostEntry(dns);
        this.ticksEnd = DateTime.UtcNow.Ticks;
        int iterateCount = 0;
        IPAddress[] adresses = entry.AddressList;
        if (adresses != null) {
          iterateCount = adresses.Length;
        }
        for (int i = 0; i < iterateCount; i++) {
          IPAddress addr = adresses[i];
          if (addr.AddressFamily == AddressFamily.InterNetwork) {
            // A rejected address is reset to empty, which keeps this test true, so a later address
            // of the same family gets its turn.
            if (string.IsNullOrEmpty(this.IPv4)) {
              this.IPv4 = addr.ToString();
              if (DNSLookup.checkIsIpBad(IPv4)) {
                IPv4 = string.Empty;
              }
            }
          } else if (addr.AddressFamily == AddressFamily.InterNetworkV6) {
            if (string.IsNullOrEmpty(this.IPv6)) {
              this.IPv6 = addr.ToString();
              if (DNSLookup.checkIsIpBad(IPv6)) {
                IPv6 = string.Empty;
              }
            }
          }
        }
      } catch (System.Exception) {
        // A failed resolve still sets ticksEnd and falls through to m_done, so the lookup finishes
        // with both addresses unset.
        this.ticksEnd = DateTime.UtcNow.Ticks;
      }
      this.m_done = true;
    }
  }

  private List<DNSLookup.Lookup> listLookups = new List<DNSLookup.Lookup>();

  public DNSLookup() {
  }

  public int startLookup(string dns) {
    DNSLookup.Lookup newLookup = new DNSLookup.Lookup(dns);
    this.listLookups.Add(newLookup);
    return newLookup.getInstanceID();
  }

  /// <summary>
  /// Scans in insertion order and removes only the first finished lookup per call; returns null
  /// when none is done, including on an empty list.
  /// </summary>
  public DNSLookup.Lookup getFinishedLookup() {
    int count = this.listLookups.Count;
    for (int i = 0; i < count; i++) {
      DNSLookup.Lookup lookup = this.listLookups[i];
      if (lookup.isDone()) {
        this.listLookups.RemoveAt(i);
        return lookup;
      }
    }
    return null;
  }

  public int getNumJobsWaiting() {
    return this.listLookups.Count;
  }

  /// <summary>
  /// Compares against two exact strings only; any other text, even another spelling of the same
  /// address, passes.
  /// </summary>
  private static bool checkIsIpBad(string ip) {
    if (ip == "127.0.0.1") {
      return true;
    }
    if (ip == "::80:8888:83d") {
      return true;
    }
    return false;
  }
}
