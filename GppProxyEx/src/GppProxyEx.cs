/*
 * Wraps a native GNSS file converter reached through GppProxy.Gpp and
 * GppProxy.MGeneralFormatConverter. A raw file's format is probed, its station, date and session
 * are parsed from the file name, and the expected output file names are built from those parts.
 * The constructor must parse the name before it sets OutputFolder and OutputFormat, because the
 * OutputFormat setter builds the output list from the parsed parts. StartAsync then either copies
 * files when the formats match, or configures the native converter with constellation flags and
 * header data from AdditionalInfo; progress is polled afterward. GeneralFormatConverterList keeps
 * shared settings and pushes changes of output format, folder and constellation flags to each
 * converter it holds.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace GppProxyEx
{
  /*
   * Rinex Observation (.obs)
   */
  public class ObservationInfo
  {
    /// <summary>
    /// Antenna offsets, passed with AntNum and AntType to SetDefaultAntennaDataForObsFiles in
    /// StartAsync.
    /// </summary>
    public float AntHeight;
    public float AntEast;
    public float AntNorth;

    public string RunBy      = "";
    public string MarkerName = "";
    public string MarkerNumber = "";
    public string Observer   = "";
    public string Agency     = "";
    public string RecNum     = "";
    public string AntNum     = "";
    public string AntType    = "";
    public string Comment    = "";
    /// <summary>
    /// Forwarded to the obs header setup, except that RINEX_211_OPUS output forces it to true
    /// whatever it holds.
    /// </summary>
    public bool IncludeOptional = true;
  }

  /*
   * Rinex Navigation (.nav)
   */
  public class NavigationInfo
  {
    /// <summary>
    /// Header defaults for navigation outputs, sent through SetDefaultDataForNavFiles with Comment
    /// first, then RunBy.
    /// </summary>
    public string RunBy   = "";
    public string Comment = "";
  }

  /*
   * Rinex Meteorological (.met)
   */
  public class MeteoInfo
  {
    public float Zw;
    public string RunBy = "";
    public string MarkerName = "";
    public string Comment = "";
    /// <summary>
    /// Default is local midnight today converted to UTC; StartAsync sends it as whole seconds since
    /// 1970-01-01.
    /// </summary>
    public DateTime Time = DateTime.Today.ToUniversalTime();
    /// <summary>
    /// Pr, Td and Hr defaults are passed unchanged to SetDefaultDataForMetFiles alongside Zw.
    /// </summary>
    public float Pr = 1010.0f;
    public float Td = 20.0f;
    public float Hr = 50.0f;
  }

  public class AdditionalInfo
  {
    public ObservationInfo Obs = new ObservationInfo();
    public NavigationInfo Nav = new NavigationInfo();
    public MeteoInfo Met = new MeteoInfo();
    /// <summary>
    /// Builds a fresh AdditionalInfo and copies every field of the three parts, so later edits to
    /// the copy leave this one unchanged. A field added to any info class must be added here too,
    /// or the copy gets that field's default.
    /// </summary>
    public AdditionalInfo Clone()
    {
      AdditionalInfo info = new AdditionalInfo();

      // Rinex Observation (.obs)
      info.Obs.RunBy         = Obs.RunBy;
      info.Obs.MarkerName    = Obs.MarkerName;
      info.Obs.MarkerNumber  = Obs.MarkerNumber;
      info.Obs.Observer      = Obs.Observer;
      info.Obs.Agency        = Obs.Agency;
      info.Obs.RecNum        = Obs.RecNum;
      info.Obs.AntNum        = Obs.AntNum;
      info.Obs.AntType       = Obs.AntType;
      info.Obs.AntHeight     = Obs.AntHeight;
      info.Obs.AntEast       = Obs.AntEast;
      info.Obs.AntNorth      = Obs.AntNorth;
      info.Obs.Comment       = Obs.Comment;
      info.Obs.IncludeOptional = Obs.IncludeOptional;

      // Rinex Navigation (.nav)
      info.Nav.RunBy   = Nav.RunBy;
      info.Nav.Comment = Nav.Comment;

      // Rinex Meteorological (.met)
      info.Met.RunBy      = Met.RunBy;
      info.Met.MarkerName = Met.MarkerName;
      info.Met.Comment    = Met.Comment;
      info.Met.Time       = Met.Time;
      info.Met.Pr         = Met.Pr;
      info.Met.Td         = Met.Td;
      info.Met.Hr         = Met.Hr;
      info.Met.Zw         = Met.Zw;

      return info;
    }
  }

  /*
   * Gpp file conversion wrapper class 
   */
  public class GeneralFormatConverter
  {
    /// <summary>
    /// Same probe with the year result discarded.
    /// </summary>
    static public RawDataType GetFileType(string inputFilePath)
    {
      int year = 0;
      return GetFileType(inputFilePath, out year);
    }

    /// <summary>
    /// Runs the native checks in a fixed order and returns the first match, so a file passing
    /// several checks gets the earliest type. The T02 check differs: its return is kept in year and
    /// any nonzero value selects T02, and the constructor later uses that value as the year. For
    /// every other outcome year stays 0.
    /// </summary>
    static public RawDataType GetFileType(string inputFilePath, out int year)
    {
      year = 0;
      if (GppProxy.Gpp.MCheckBfile(inputFilePath) == (short)ConversionError.ERROR_NO)
        return RawDataType.ASHTECH;
      else if (GppProxy.Gpp.MCheckObsFileExt(inputFilePath) == (short)ConversionError.ERROR_NO)
        return RawDataType.RINEX;
      else if (GppProxy.Gpp.MCheckQuarkfile(inputFilePath) == (short)ConversionError.ERROR_NO)
        return RawDataType.QUARK;
      else if (GppProxy.Gpp.MCheckSirffile(inputFilePath) == (short)ConversionError.ERROR_NO)
        return RawDataType.SIRF;
      else if (GppProxy.Gpp.MCheckPromarkfile(inputFilePath) == (short)ConversionError.ERROR_NO)
        return RawDataType.ATOM;
      else if ((year = GppProxy.Gpp.MCheckT02file(inputFilePath)) != (short)ConversionError.ERROR_NO)
        return RawDataType.T02;
      else
        return RawDataType.UNKNOWN;
    }

    public GeneralFormatConverter(
        string inputFilePath,
        RawDataType outputFormat,
        string outputFolder,
        bool useGPS,
        bool useGLONASS,
        bool useSBAS,
        bool useGALILEO,
        bool useBEIDOU,
        bool useQZSS)
    {
      int year = 0;
      // An unrecognized file ends construction here with no path stored and no output settings;
      // AddFile relies on InputFormat to drop such converters.
      inputFormat = GetFileType(inputFilePath, out year);
      if (RawDataType.UNKNOWN == inputFormat)
        return;

      inputFileList.Add(inputFilePath);
      // Each branch fills the station, date and session parts from fixed positions in the file
      // name; any part whose text doesn't parse keeps its placeholder from the field initializers.
      switch (InputFormat)
      {
        case RawDataType.SIRF:
          if (InputFileName.Length >= 4)
            ssss = InputFileName.Substring(0, 4);
          if (InputFileName.Length >= 12)
          {
            // Layout read here: station in characters 0-3, two-digit year, month and day at 4, 6
            // and 8, session at 10.
            int yeari, month, day, n;
            if (int.TryParse(InputFileName.Substring(4, 2), out yeari)
                && int.TryParse(InputFileName.Substring(6, 2), out month)
                && int.TryParse(InputFileName.Substring(8, 2), out day)
                && month >= 1 && month <= 12 && day >= 1 && day <= DateTime.DaysInMonth(FullYear(yeari), month))
            {
              // SiRF names carry year, month and day, e.g. "ABCD24031502" gives 2024-03-15, day
              // 075, session 02; an out-of-range month or day keeps the placeholders.
              DateTime dt = new DateTime(FullYear(yeari), month, day);
              this.yy = string.Format("{0:00}", dt.Year % 100);
              this.mm = string.Format("{0:MM}", dt);
              this.dd = string.Format("{0:dd}", dt);
              this.ddd = string.Format("{0:000}", dt.DayOfYear);
            }

            // The session number yields nn, its second character n and a letter c counting from
            // 'A'. For example, session 2 gives nn "02", n '2' and c 'C'; sessions past 25 all map
            // to 'Z'.
            if (int.TryParse(InputFileName.Substring(10, 2), out n))
            {
              this.nn = string.Format("{0:00}", n);
              this.n = this.nn[1];
              this.c = (char)('A' + System.Math.Min(25, n));
            }
          }
          break;
        case RawDataType.RINEX:
          if (InputFileName.Length >= 4)
            ssss = InputFileName.Substring(0, 4);
          // Name read as station 0-3, three-digit day of year at 4, session digit at 7 and
          // two-digit year at 9-10. For example, "abcd0750.24o" gives day 075 of 2024, which is
          // March 15, with session 0 and c 'A'.
          if (InputFileName.Length >= 11)
          {
            int yeari, dayOfYear;
            if (int.TryParse(InputFileName.Substring(9, 2), out yeari)
                && int.TryParse(InputFileName.Substring(4, 3), out dayOfYear))
            {
              // The day of year is added to January 1, so month and day follow from it; a day
              // count past the year's end carries the date, and yy, into the next year.
              DateTime dt = new DateTime(FullYear(yeari), 1, 1) + new TimeSpan(dayOfYear - 1, 0, 0, 0);
              this.yy = string.Format("{0:00}", dt.Year % 100);
              this.mm = string.Format("{0:MM}", dt);
              this.dd = string.Format("{0:dd}", dt);
              this.ddd = string.Format("{0:000}", dt.DayOfYear);
            }
          }
          if (InputFileName.Length >= 8)
          {
            int n;
            // Only a digit parses here; a letter at this position leaves n, nn and c at their
            // defaults.
            if (int.TryParse(InputFileName.Substring(7, 1), out n))
            {
              this.nn = string.Format("{0:00}", n);
              this.n = this.nn[1];
              this.c = (char)('A' + System.Math.Min(25, n));
            }
          }
          break;
        case RawDataType.ASHTECH:
        case RawDataType.ATOM:
        case RawDataType.QUARK:
          // These names carry a one-letter prefix, so the station starts at index 1. For example,
          // "BABCDC24.075" gives station ABCD, session letter C, year 24 and day 075.
          if (InputFileName.Length >= 5)
            ssss = InputFileName.Substring(1, 4);
          if (InputFileName.Length >= 12)
          {
            int yeari, dayOfYear;
            if (int.TryParse(InputFileName.Substring(6, 2), out yeari)
                && int.TryParse(InputFileName.Substring(9, 3), out dayOfYear))
            {
              DateTime dt = new DateTime(FullYear(yeari), 1, 1) + new TimeSpan(dayOfYear - 1, 0, 0, 0);
              this.yy = string.Format("{0:00}", dt.Year % 100);
              this.mm = string.Format("{0:MM}", dt);
              this.dd = string.Format("{0:dd}", dt);
              this.ddd = string.Format("{0:000}", dt.DayOfYear);
            }
          }
          if (InputFileName.Length >= 6)
          {
            // Here the session letter comes first and nn is derived from it: 'C' gives nn "02" and
            // n '2'. A character below 'A' gives "00", while c keeps that character, uppercased.
            c = InputFileName.ToUpper()[5];
            this.nn = string.Format("{0:00}", System.Math.Max(0, c - 'A'));
            this.n = this.nn[1];
          }
          break;
        case RawDataType.T02:
          // Positions are counted from the end: the session digit is fifth from last and the
          // three-digit day sits just before it. For example, "ABCD20240750.T02" gives day 075 and
          // session 0. Station and yy are set only when both parse, and mm and dd stay
          // placeholders.
          if (InputFileName.Length >= 12)
          {
            int day, session;
            if (int.TryParse(InputFileName.Substring(InputFileName.Length - 5, 1), out session)
              && int.TryParse(InputFileName.Substring(InputFileName.Length - 8, 3), out day))
            {
              this.ddd = string.Format("{0:000}", day);
              this.nn = string.Format("{0:00}", session);
              this.n = this.nn[1];
              this.c = (char)('A' + System.Math.Min(25, session));
              ssss = InputFileName.Substring(0, 4);

              // year is the T02 probe's return from GetFileType, so yy is its last two digits.
              this.yy = string.Format("{0:00}", (year % 100));
            }
          }
          break;
      }

      // Folder goes first, then format, because the OutputFormat setter builds paths from
      // OutputFolder and the parsed name parts.
      OutputFolder = outputFolder;
      OutputFormat = outputFormat;

      UseGPS = useGPS;
      UseGLONASS = useGLONASS;
      UseSBAS = useSBAS;
      UseGALILEO = useGALILEO;
      UseBEIDOU = useBEIDOU;
      UseQZSS = useQZSS;
    }

    /// <summary>
    /// The list holds the single path added by the constructor.
    /// </summary>
    public string InputFilePath { get { return inputFileList[0]; } }

    public string InputFileName { get { return System.IO.Path.GetFileName(InputFilePath); } }

    public string InputFolder { get { return System.IO.Path.GetDirectoryName(InputFilePath); } }

    public RawDataType InputFormat { get { return inputFormat; } }

    public string OutputFolder
    {
      get
      {
        // An empty folder falls back to the input file's folder.
        if (!string.IsNullOrEmpty(outputFolder))
          return outputFolder;
        return InputFolder;
      }
      set
      {
        outputFolder = value;
        // Paths already built are moved to the new folder with their file names kept, so the list
        // stays in step without being rebuilt by format.
        for (int i = 0; i < outputFileList.Count; ++i)
        {
          if (!string.IsNullOrEmpty(outputFileList[i]))
            outputFileList[i] = Path.Combine(OutputFolder, Path.GetFileName(outputFileList[i]));
        }
      }
    }

    public RawDataType OutputFormat
    {
      get
      {
        return outputFormat;
      }
      set
      {
        outputFormat = value;
        // The list is rebuilt from scratch on every set. Its first entry becomes OutputFilePath,
        // which the same-file checks in OutputExists and StartAsync compare with the input.
        outputFileList.Clear();
        switch (value)
        {
          case RawDataType.ASHTECH:
            {
              // With station abcd, c 'A', yy 24 and ddd 075 this yields BABCDA24.075,
              // EABCDA24.075, SABCDA24.075, WABCDA24.075, ION24.075 and DABCDA24.075.
              string jdd = yy + "." + ddd;
              string sssscjdd = ssss.ToUpper() + c + jdd;
              outputFileList.Add(Path.Combine(OutputFolder, "B" + sssscjdd));
              outputFileList.Add(Path.Combine(OutputFolder, "E" + sssscjdd));
              outputFileList.Add(Path.Combine(OutputFolder, "S" + sssscjdd));
              outputFileList.Add(Path.Combine(OutputFolder, "W" + sssscjdd));
              outputFileList.Add(Path.Combine(OutputFolder, "ION" + jdd));
              outputFileList.Add(Path.Combine(OutputFolder, "D" + sssscjdd));
              break;
            }
          case RawDataType.QUARK:
            outputFileList.Add(Path.Combine(OutputFolder, "Q" + ssss.ToUpper() + c + yy + "." + ddd));
            break;
          case RawDataType.RINEX:
          case RawDataType.RINEX_210:
          case RawDataType.RINEX_211:
          case RawDataType.RINEX_211_OPUS:
          case RawDataType.RINEX_212:
          case RawDataType.RINEX_300:
          case RawDataType.RINEX_301:
            {
              // The base is the station in lower case plus day, session digit and year, e.g.
              // abcd0750.24, followed by o, n, g, h, b and m. Versions 3.00 and 3.01 add p and l
              // and 2.12 adds l, so the list has 6, 7 or 8 entries.
              string daynn = ssss.ToLower() + ddd + n + "." + yy;
              outputFileList.Add(Path.Combine(OutputFolder, daynn + "o"));
              outputFileList.Add(Path.Combine(OutputFolder, daynn + "n"));
              outputFileList.Add(Path.Combine(OutputFolder, daynn + "g"));
              outputFileList.Add(Path.Combine(OutputFolder, daynn + "h"));
              outputFileList.Add(Path.Combine(OutputFolder, daynn + "b"));
              outputFileList.Add(Path.Combine(OutputFolder, daynn + "m"));
              if (RawDataType.RINEX_300 == value || RawDataType.RINEX_301 == value)
              {
                outputFileList.Add(Path.Combine(OutputFolder, daynn + "p"));
                outputFileList.Add(Path.Combine(OutputFolder, daynn + "l"));
              }
              else if (RawDataType.RINEX_212 == value)
              {
                outputFileList.Add(Path.Combine(OutputFolder, daynn + "l"));
              }
            }
            break;
          case RawDataType.RINEX_302:
            {
              string rnxObsName;
              string rnxNavName;
              // The base names come from the native library; if that call does not return
              // ERROR_NO, no names are added and the list stays empty.
              if ((short)ConversionError.ERROR_NO == GppProxy.Gpp.MGetRINEX302FileNames(InputFilePath, out rnxObsName, out rnxNavName))
              {
                // Each "????" becomes the upper-case station. The final six characters are then
                // cut and replaced by a two-letter code plus .RNX, which is also six characters.
                rnxObsName = rnxObsName.Replace("????", ssss.ToUpper());
                rnxNavName = rnxNavName.Replace("????", ssss.ToUpper());

                rnxObsName = rnxObsName.Substring(0, rnxObsName.Length - 6);
                rnxNavName = rnxNavName.Substring(0, rnxNavName.Length - 6);

                outputFileList.Add(Path.Combine(OutputFolder, rnxObsName + "MO.RNX"));
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "MN.RNX"));

                outputFileList.Add(Path.Combine(OutputFolder, rnxObsName + "GO.RNX"));
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "GN.RNX"));

                outputFileList.Add(Path.Combine(OutputFolder, rnxObsName + "RO.RNX"));
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "RN.RNX"));

                outputFileList.Add(Path.Combine(OutputFolder, rnxObsName + "SO.RNX"));
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "SN.RNX"));

                outputFileList.Add(Path.Combine(OutputFolder, rnxObsName + "EO.RNX"));
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "EN.RNX"));

                outputFileList.Add(Path.Combine(OutputFolder, rnxObsName + "JO.RNX"));
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "JN.RNX"));

                // Thirteen names in all: an observation and navigation pair for each of M, G, R,
                // S, E and J, then MM.RNX on the navigation base.
                outputFileList.Add(Path.Combine(OutputFolder, rnxNavName + "MM.RNX"));
              }
              break;
            }
          case RawDataType.ATOM:
            outputFileList.Add(Path.Combine(OutputFolder, "G" + ssss.ToUpper() + c + yy + "." + ddd));
            break;
          case RawDataType.SIRF:
            // Uses month and day as well. For example, ABCD with 24, 03, 15 and session 02 gives
            // ABCD24031502.grw; T02 input leaves mm and dd as placeholders here.
            outputFileList.Add(Path.Combine(OutputFolder, ssss.ToUpper() + yy + mm + dd + nn + ".grw"));
            break;
          // T02 output gets no names, leaving the list empty.
          case RawDataType.T02:
            break;
        }
      }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later rebuilds and folder moves.
    /// </summary>
    public List<string> OutputFileList { get { return outputFileList; } }

    public string OutputFilePath { get { return OutputFileList[0]; } }

    public string OutputFileName { get { return System.IO.Path.GetFileName(OutputFilePath); } }

    /// <summary>
    /// Each flag is only stored here; StartAsync passes it to the native converter.
    /// </summary>
    public bool UseGPS
    {
      get { return useGPS; }
      set { useGPS = value; }
    }

    public bool UseGLONASS
    {
      get { return useGLONASS; }
      set { useGLONASS = value; }
    }

    public bool UseSBAS
    {
      get { return useSBAS; }
      set { useSBAS = value; }
    }

    public bool UseGALILEO
    {
      get { return useGALILEO; }
      set { useGALILEO = value; }
    }

    public bool UseBEIDOU
    {
      get { return useBEIDOU; }
      set { useBEIDOU = value; }
    }

    public bool UseQZSS
    {
      get { return useQZSS; }
      set { useQZSS = value; }
    }

    public AdditionalInfo Info
    {
      get { return info; }
      set { info = value; }
    }

    /// <summary>
    /// Fills the caller's list with the output paths that already exist on disk, and StartAsync
    /// deletes whatever this reports. When the first output path matches the input path ignoring
    /// case, it reports false with an empty list, so the input is not reported in that case.
    /// </summary>
    public bool OutputExists(ref List<string> existingFileList)
    {
      existingFileList.Clear();
      if (OutputFilePath.ToLower() == InputFilePath.ToLower())
      {
        return false;
      }

      foreach (string file in outputFileList)
      {
        if (File.Exists(file))
        {
          existingFileList.Add(file);
        }
      }

      return (existingFileList.Count > 0);
    }

    public void StartAsync()
    {
      // Returns at once when the first output is the input file itself, clearing parameters so
      // progress reads 100 and the code reads 0.
      if (OutputFilePath.ToLower() == InputFilePath.ToLower())
      {
        parameters = null;
        return;
      }

      // Matching formats need no conversion. Each output path is mapped back to the input folder
      // by text replacement, and any file found there is copied over with overwrite. The native
      // converter is not started, and parameters keeps its earlier value.
      if (InputFormat == OutputFormat)
      {
        foreach (string outputFileName in outputFileList)
        {
          string inputFileName = outputFileName.Replace(OutputFolder, InputFolder);
          if (File.Exists(inputFileName))
            File.Copy(inputFileName, outputFileName, true);
        }
        return;
      }

      // From here a new native converter is configured; the input type is cast by numeric value.
      parameters = new GppProxy.MGeneralFormatConverter();
      parameters.SetFromFileType((GppProxy.MRawDataType)InputFormat);
      // Every RINEX variant becomes the native RINEX type plus a version; plain RINEX and the OPUS
      // variant both use 2.11.
      switch (OutputFormat)
      {
        case RawDataType.RINEX_210:
          parameters.SetToFileType(GppProxy.MRawDataType.MRINEX);
          parameters.SetRinexFormat(GppProxy.MGppRinexFormat.MRINEX_210);
          break;
        case RawDataType.RINEX:
        case RawDataType.RINEX_211:
        case RawDataType.RINEX_211_OPUS:
          parameters.SetToFileType(GppProxy.MRawDataType.MRINEX);
          parameters.SetRinexFormat(GppProxy.MGppRinexFormat.MRINEX_211);
          break;
        case RawDataType.RINEX_212:
          parameters.SetToFileType(GppProxy.MRawDataType.MRINEX);
          parameters.SetRinexFormat(GppProxy.MGppRinexFormat.MRINEX_212);
          break;
        case RawDataType.RINEX_300:
          parameters.SetToFileType(GppProxy.MRawDataType.MRINEX);
          parameters.SetRinexFormat(GppProxy.MGppRinexFormat.MRINEX_300);
          break;
        case RawDataType.RINEX_301:
          parameters.SetToFileType(GppProxy.MRawDataType.MRINEX);
          parameters.SetRinexFormat(GppProxy.MGppRinexFormat.MRINEX_301);
          break;
        case RawDataType.RINEX_302:
          parameters.SetToFileType(GppProxy.MRawDataType.MRINEX);
          parameters.SetRinexFormat(GppProxy.MGppRinexFormat.MRINEX_302);
          break;

        default:
          // Other formats are cast by numeric value, as the input format is.
          parameters.SetToFileType((GppProxy.MRawDataType)OutputFormat);
          break;
      }
      // Outputs that already exist are deleted before the file lists are handed over.
      List<string> existingFileList = new List<string>();
      if (OutputExists(ref existingFileList))
      {
        foreach (string file in existingFileList)
        {
          File.Delete(file);
        }
      }
      parameters.AddInputOutputAll(inputFileList.ToArray(), outputFileList.ToArray());

      parameters.SetUseGPS(UseGPS);
      parameters.SetUseGLN(UseGLONASS);
      parameters.SetUseSBAS(UseSBAS);
      parameters.SetUseGAL(UseGALILEO);
      parameters.SetUseBDS(UseBEIDOU);
      parameters.SetUseQZSS(UseQZSS);

      bool includeOptional = Info.Obs.IncludeOptional;
      // OPUS output forces optional obs header data on, regardless of Info.Obs.IncludeOptional.
      if (OutputFormat == RawDataType.RINEX_211_OPUS)
      {
        parameters.SetOpusMode(true);
        includeOptional = true;
      }
      else
      {
        parameters.SetOpusMode(false);
      }
      parameters.SetDefaultDataForObsFiles(
        Info.Obs.RunBy, Info.Obs.Agency, Info.Obs.Comment, Info.Obs.MarkerName, Info.Obs.MarkerNumber,
        Info.Obs.Observer, Info.Obs.RecNum, includeOptional);
      parameters.SetDefaultAntennaDataForObsFiles(
        Info.Obs.AntNum, Info.Obs.AntType, Info.Obs.AntHeight, Info.Obs.AntEast, Info.Obs.AntNorth, 0, 0);

      parameters.SetDefaultDataForNavFiles(
        Info.Nav.Comment, Info.Nav.RunBy);

      // Met time goes as whole seconds from 1970-01-01, taken as an absolute value and rounded by
      // Convert.ToUInt32; e.g. 2024-03-15 00:00 gives 1710460800. The DateTime Kind is ignored by
      // the subtraction.
      uint iTime = Convert.ToUInt32(Math.Abs((Info.Met.Time - new DateTime(1970, 1, 1)).TotalSeconds));
      parameters.SetDefaultDataForMetFiles(
        Info.Met.Pr, Info.Met.Td, Info.Met.Hr, Info.Met.Zw, iTime,
        Info.Met.MarkerName, Info.Met.Comment, Info.Met.RunBy);

      // Conversion runs in the native code; poll GetTotalProgress and GetCompletCode afterward.
      parameters.StartAsync();
    }

    /// <summary>
    /// Returns 0 when no native converter is set, which covers the copy and same-file paths while
    /// parameters is null.
    /// </summary>
    public int GetCompletCode()
    {
      if (null != parameters)
        return parameters.GetCompletCode();
      return 0;
    }

    /// <summary>
    /// Native progress is clamped to 0-100; with no native converter it reports 100, meaning
    /// finished.
    /// </summary>
    public int GetTotalProgress()
    {
      if (null != parameters)
        return Math.Max(0, Math.Min(100, (int)(parameters.GetTotalProgress())));
      return 100;
    }
    /// <summary>
    /// Two-digit year pivot: 80 to 99 map to 1980-1999 and 0 to 79 map to 2000-2079, e.g. 24 gives
    /// 2024 and 95 gives 1995.
    /// </summary>
    private static int FullYear(int year)
    {
      return (year >= 80 ? 1900 : 2000) + year;
    }

    private List<string> inputFileList = new List<string>();
    private RawDataType inputFormat = RawDataType.UNKNOWN;

    /// <summary>
    /// Name parts filled by the constructor. Unparsed parts stay as these placeholders and appear
    /// literally in output names; e.g. RINEX output from an unparsed name gives ssssddd0.yyo.
    /// </summary>
    private string ssss = "ssss";
    private string dd   = "dd";
    private string mm   = "mm";
    private string yy   = "yy";
    private string ddd  = "ddd";
    private char n = '0';
    private string nn = "00";
    private char c = 'A';

    private RawDataType outputFormat = RawDataType.RINEX;
    private string outputFolder = "";
    private List<string> outputFileList = new List<string>();
    private bool useGPS = true;
    private bool useGLONASS = true;
    private bool useSBAS = true;
    private bool useGALILEO = true;
    private bool useBEIDOU = true;
    private bool useQZSS = true;
    private AdditionalInfo info = new AdditionalInfo();
    /// <summary>
    /// Set by StartAsync when the native converter is used; while it is null, the progress methods
    /// report nothing running.
    /// </summary>
    private GppProxy.MGeneralFormatConverter parameters = null;
  }

  /// <summary>
  /// Holds converters that share one set of output settings.
  /// </summary>
  public class GeneralFormatConverterList : List<GeneralFormatConverter>
  {
    /// <summary>
    /// Creates a converter with the list's current settings and keeps it only if its input format
    /// was recognized; returns whether it was added.
    /// </summary>
    public bool AddFile(string inputFilePath)
    {
      GeneralFormatConverter converter = new GeneralFormatConverter(
        inputFilePath, outputFormat, OutputFolder, UseGPS, UseGLONASS, UseSBAS, UseGALILEO, UseBEIDOU, UseQZSS);
      if (RawDataType.UNKNOWN != converter.InputFormat)
      {
        Add(converter);
        return true;
      }
      return false;
    }

    public RawDataType OutputFormat
    {
      get
      {
        return outputFormat;
      }
      set
      {
        // Setting the format rebuilds the output names of every converter already in the list.
        outputFormat = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.OutputFormat = value;
        }
      }
    }

    public string OutputFolder
    {
      get
      {
        return outputFolder;
      }
      set
      {
        // An empty folder lets each converter fall back to its own input folder.
        outputFolder = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.OutputFolder = value;
        }
      }
    }

    public bool UseGPS
    {
      get { return useGPS; }
      set
      {
        // Each flag setter updates the stored value and every converter already held.
        useGPS = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.UseGPS = value;
        }
      }
    }

    public bool UseGLONASS
    {
      get { return useGLONASS; }
      set
      {
        useGLONASS = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.UseGLONASS = value;
        }
      }
    }

    public bool UseSBAS
    {
      get { return useSBAS; }
      set
      {
        useSBAS = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.UseSBAS = value;
        }
      }
    }

    public bool UseGALILEO
    {
      get { return useGALILEO; }
      set
      {
        useGALILEO = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.UseGALILEO = value;
        }
      }
    }

    public bool UseBEIDOU
    {
      get { return useBEIDOU; }
      set
      {
        useBEIDOU = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.UseBEIDOU = value;
        }
      }
    }

    public bool UseQZSS
    {
      get { return useQZSS; }
      set
      {
        useQZSS = value;
        foreach (GeneralFormatConverter file in this)
        {
          file.UseQZSS = value;
        }
      }
    }

    private RawDataType outputFormat = RawDataType.RINEX;
    private string outputFolder = "";
    private bool useGPS = true;
    private bool useGLONASS = true;
    private bool useSBAS = true;
    private bool useGALILEO = true;
    private bool useBEIDOU = true;
    private bool useQZSS = true;
  }

  /// <summary>
  /// Native check and status returns are compared with these values after a cast to short. ERROR_NO
  /// is 0 and the others count up by one in declaration order, so reordering them changes their
  /// meaning.
  /// </summary>
  public enum ConversionError : int
  {
    ERROR_NO = 0,    /* No error */
    UNKNOWN_DATATYPE,
    EMPHEMERIC_FILE_IS_EMPTY,
    OBS_HEADER_IS_INVALID,
    IS_VERY_LITTLE_INTERVAL,
    ERROR_OPEN_BFILE,
    BAD_FORMAT_BFILE,
    ERROR_OPEN_EFILE,
    BAD_FORMAT_EFILE,
    ERROR_OPEN_SFILE,
    BAD_FORMAT_SFILE,
    ERROR_OPEN_IONFILE,
    BAD_FORMAT_IONFILE,
    ERROR_OPEN_WFILE,
    BAD_FORMAT_WFILE,
    ERROR_OPEN_OBSFILE,
    BAD_FORMAT_OBSFILE,
    ERROR_OPEN_NAVFILE,
    BAD_FORMAT_NAVFILE,
    ERROR_OPEN_NAVGFILE,
    BAD_FORMAT_NAVGFILE,
    ERROR_OPEN_METFILE,
    BAD_FORMAT_METFILE,
    ERROR_OPEN_NAVGEOFILE,
    BAD_FORMAT_NAVGEOFILE,
    ERROR_OPEN_NAVGALFILE,
    BAD_FORMAT_NAVGALFILE,
    ERROR_OPEN_GEOSBASFILE,
    BAD_FORMAT_GEOSBASFILE,
    ERROR_OPEN_COMPACT_OBSFILE,
    BAD_FORMAT_COMPACT_OBSFILE,
    ERROR_OPEN_RTCMFILE,
    BAD_FORMAT_RTCMFILE,
    ERROR_WRITE_DISK,
    PRESS_BUTTON_CANCEL,
    FILE_ALREADY_EXIST_PROMPT,
    ERROR_FILE_ALREADY_EXISTS,
    CANNOT_DEFINE_TYPE_SYSTEM,
    NO_GLONASS_DATA,
    NO_NAV_DATA,
    NO_OBS_DATA,
    NO_SBAS_DATA,
    NO_GALILEO_DATA,
    NO_ION_DATA,
    NO_MET_DATA,
    UNEXPECTED_EXCEPTION,
    END_FILE,
    BAD_WK_NUM,
    ERROR_OPEN_QUARKFILE,
    BAD_FORMAT_QUARKFILE,
	ERROR_OPEN_SIRFFILE,
	BAD_FORMAT_SIRFFILE,
    ERROR_MAX
  };

  /// <summary>
  /// These numbers are cast straight to the native MRawDataType in StartAsync, so renumbering them
  /// changes what the native converter receives.
  /// </summary>
  public enum RawDataType : int
  {
    ASHTECH      = 0,    // B-file
    RINEX        = 1,    // Rinex obs
    ATOM         = 2,    // Base binary
    QUARK        = 3,    // Quark binary
    SIRF         = 4,    // SiRF binary
	T02          = 5,    // NoE binary
    RINEX_210    = 6,    // Rinex Ver.2.1X
    RINEX_211    = 7,    // Rinex Ver.2.11
    RINEX_211_OPUS=8,    // Rinex Ver.2.11 for Opus
    RINEX_212    = 9,    // Rinex Ver.2.12
    RINEX_300    = 10,   // Rinex Ver.3.00
    RINEX_301    = 11,   // Rinex Ver.3.01
    RINEX_302    = 12,   // Rinex Ver.3.02
    UNKNOWN      = 13,   // Unknown
  };
}
