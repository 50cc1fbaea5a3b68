/*
 * Stand-in for GppProxy, the native raw GNSS data conversion library that GppProxyEx wraps and
 * that cannot be had here. It holds only the members GppProxyEx calls.
 * - It cannot read the binary raw formats, so the checks tell a file by the name shapes that
 *   GppProxyEx parses and builds; a file that does not exist is never accepted.
 * - It cannot decode raw data, so a conversion writes each output as a short text file recording
 *   what it was asked: input, types, RINEX format, OPUS mode, constellations and header data.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace GppProxy
{
  public enum MRawDataType
  {
    MASHTECH = 0,
    MRINEX   = 1,
    MATOM    = 2,
    MQUARK   = 3,
    MSIRF    = 4,
    MT02     = 5,
  };

  public enum MGppRinexFormat
  {
    MRINEX_210,
    MRINEX_211,
    MRINEX_212,
    MRINEX_300,
    MRINEX_301,
    MRINEX_302,
  };

  public static class Gpp
  {
    private const short ACCEPTED = 0;
    private const short REFUSED = 1;

    // B-file shape: a letter, station and session (five characters), year, '.', day of year.
    static public short MCheckBfile(string path) { return Check(path, @"^B.{5}\d{2}\.\d{3}$"); }

    static public short MCheckObsFileExt(string path) { return Check(path, @"\.\d{2}[oO]$"); }

    static public short MCheckQuarkfile(string path) { return Check(path, @"^Q.{5}\d{2}\.\d{3}$"); }

    static public short MCheckPromarkfile(string path) { return Check(path, @"^G.{5}\d{2}\.\d{3}$"); }

    static public short MCheckSirffile(string path) { return Check(path, @"\.grw$"); }

    /// <summary>
    /// Returns the year of the file's last write time (UTC) for a T02 file, else 0.
    /// </summary>
    static public short MCheckT02file(string path)
    {
      if (Check(path, @"(?i)\.T02$") != ACCEPTED)
        return 0;
      return (short)File.GetLastWriteTimeUtc(path).Year;
    }

    /// <summary>
    /// RINEX 3 long names for observations and navigation, with "????" for the station and the
    /// date of the file's last write time (UTC).
    /// </summary>
    static public short MGetRINEX302FileNames(string path, out string rnxObsName, out string rnxNavName)
    {
      rnxObsName = "";
      rnxNavName = "";
      if (!File.Exists(path))
        return REFUSED;
      DateTime time = File.GetLastWriteTimeUtc(path);
      string start = string.Format("????00XXX_R_{0:0000}{1:000}0000_01D_", time.Year, time.DayOfYear);
      rnxObsName = start + "30S_MO.RNX";
      rnxNavName = start + "MN.RNX";
      return ACCEPTED;
    }

    private static short Check(string path, string namePattern)
    {
      if (File.Exists(path) && Regex.IsMatch(Path.GetFileName(path), namePattern))
        return ACCEPTED;
      return REFUSED;
    }
  }

  public class MGeneralFormatConverter
  {
    private const int ERROR_WRITE_DISK = 33;

    public void SetFromFileType(MRawDataType type) { fromType = type; }

    public void SetToFileType(MRawDataType type) { toType = type; }

    public void SetRinexFormat(MGppRinexFormat format) { rinexFormat = format; }

    public void AddInputOutputAll(string[] inputs, string[] outputs)
    {
      this.inputs = inputs;
      this.outputs = outputs;
    }

    public void SetUseGPS(bool use) { useGPS = use; }

    public void SetUseGLN(bool use) { useGLN = use; }

    public void SetUseSBAS(bool use) { useSBAS = use; }

    public void SetUseGAL(bool use) { useGAL = use; }

    public void SetUseBDS(bool use) { useBDS = use; }

    public void SetUseQZSS(bool use) { useQZSS = use; }

    public void SetOpusMode(bool opus) { opusMode = opus; }

    public void SetDefaultDataForObsFiles(string runBy, string agency, string comment, string markerName,
        string markerNumber, string observer, string recNum, bool includeOptional)
    {
      obsData = string.Format(
        "run by {0}; agency {1}; comment {2}; marker name {3}; marker number {4}; observer {5}; receiver {6}; optional fields {7}",
        runBy, agency, comment, markerName, markerNumber, observer, recNum, includeOptional);
    }

    public void SetDefaultAntennaDataForObsFiles(string antNum, string antType, float antHeight, float antEast,
        float antNorth, float deltaX, float deltaY)
    {
      antennaData = string.Format("number {0}; type {1}; height {2}; east {3}; north {4}; delta {5} {6}",
        antNum, antType, antHeight, antEast, antNorth, deltaX, deltaY);
    }

    public void SetDefaultDataForNavFiles(string comment, string runBy)
    {
      navData = string.Format("run by {0}; comment {1}", runBy, comment);
    }

    public void SetDefaultDataForMetFiles(float pr, float td, float hr, float zw, long time,
        string markerName, string comment, string runBy)
    {
      metData = string.Format("pressure {0}; temperature {1}; humidity {2}; zenith wet delay {3}; time {4}; marker name {5}; comment {6}; run by {7}",
        pr, td, hr, zw, time, markerName, comment, runBy);
    }

    /// <summary>
    /// Returns at once; the outputs are written on a background thread.
    /// </summary>
    public void StartAsync()
    {
      Thread thread = new Thread(Convert);
      thread.IsBackground = true;
      thread.Start();
    }

    public double GetTotalProgress() { return Volatile.Read(ref progress); }

    public int GetCompletCode() { return completCode; }

    private void Convert()
    {
      string record = string.Format(
        "input: {0}\nfrom: {1}\nto: {2}\nrinex format: {3}\nopus mode: {4}\nuse: GPS {5}, GLONASS {6}, SBAS {7}, Galileo {8}, BeiDou {9}, QZSS {10}\nobs: {11}\nantenna: {12}\nnav: {13}\nmet: {14}\n",
        string.Join(", ", inputs), fromType, toType, rinexFormat, opusMode,
        useGPS, useGLN, useSBAS, useGAL, useBDS, useQZSS, obsData, antennaData, navData, metData);
      try
      {
        for (int i = 0; i < outputs.Length; ++i)
        {
          File.WriteAllText(outputs[i], record);
          Volatile.Write(ref progress, 100.0 * (i + 1) / outputs.Length);
        }
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        completCode = ERROR_WRITE_DISK;
        Volatile.Write(ref progress, 100.0);
      }
    }

    private MRawDataType fromType;
    private MRawDataType toType;
    private MGppRinexFormat rinexFormat;
    private string[] inputs = new string[0];
    private string[] outputs = new string[0];
    private bool useGPS, useGLN, useSBAS, useGAL, useBDS, useQZSS;
    private bool opusMode;
    private string obsData = "", antennaData = "", navData = "", metData = "";
    private double progress;
    private volatile int completCode;
  }
}
