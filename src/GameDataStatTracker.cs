/*
 * Keeps named numeric statistics in a sorted dictionary and persists them through a
 * PTKeyValueStore, registering Load and Save with GameData at construction. Save writes each value
 * under "Stats.<name>" plus a comma-joined list of names under "Stats", and Load reads that list
 * back to know which values to fetch.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class GameDataStatTracker
{
  private SortedDictionary<string, double> m_stats = new SortedDictionary<string, double>();

  public GameDataStatTracker()
  {
    GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
  }

  /// <summary>
  /// Case-insensitive: sums every stat whose name contains both strings, e.g. "Kills.Melee"=3 and
  /// "melee.kills.boss"=2 give 5 for ("MELEE", "kills").
  /// </summary>
  public double GetTotalCountContaining(string str1, string str2)
  {
    double r = 0;
    str1 = str1.ToLower();
    str2 = str2.ToLower();
    foreach (KeyValuePair<string, double> pair in m_stats)
    {
      string lowerKey = pair.Key.ToLower();
      if (lowerKey.Contains(str1) && lowerKey.Contains(str2))
      {
        r += pair.Value;
      }
    }
    return r;
  }
    
  public SortedDictionary<string, double> Stats
  {
    get { return m_stats; }
  }

  public double GetValue(string key)
  {
    if (m_stats.ContainsKey(key)) return m_stats[key];
    return 0;
  }

  public void Increment(string statID, int amount)
  {
    double current = 0;
    // A missing key leaves current at 0, so the first increment creates the entry.
    m_stats.TryGetValue(statID, out current);
    m_stats[statID] = current + amount;
  }

  public void Load(PTKeyValueStore kvs)
  {
    // An empty list splits into one empty name whose value reads as 0 and is skipped, as is any
    // stat saved as 0; entries already in m_stats are kept, not cleared.
    string keyList = kvs.GetString("Stats", "");
    string[] keys = keyList.Split(',');
    foreach (string key in keys)
    {
      double val = kvs.GetDouble("Stats." + key, 0);
      if (val != 0)
      {
        m_stats[key] = val;
      }
    }
  }

  public void Save(PTKeyValueStore kvs)
  {
    StringBuilder sb = new StringBuilder(1024);
    StringBuilder key = new StringBuilder(32);
    int count = 0;
    foreach (KeyValuePair<string, double> pair in m_stats)
    {
      key.Length = 0;
      key.AppendFormat("Stats.{0}", pair.Key);
      kvs.SetDouble(key.ToString(), pair.Value);
      if (count > 0)
      {
        sb.Append(",");
      }
      sb.Append(pair.Key);
      count++;
    }
    kvs.SetString("Stats", sb.ToString());
  }
}
