/*
 * Runs GeneralFormatConverter and its list against real files in a fresh temporary folder that is
 * deleted after each test. Make gives every file a fixed UTC write time on day 075 of 2024,
 * because years and RINEX 3 dates are derived from that time. Converter passes true for all six
 * flags. Wait polls for roughly five seconds before requiring progress 100.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GppProxyEx;
using Xunit;

public class GppProxyExTests : IDisposable
{
  private readonly string folder = Directory.CreateTempSubdirectory().FullName;
  private readonly DateTime written = new DateTime(2024, 3, 15, 12, 0, 0, DateTimeKind.Utc);

  public void Dispose() { Directory.Delete(folder, true); }

  /// <summary>
  /// Creates any subfolder in the name, such as out/, before writing.
  /// </summary>
  private string Make(string name, string text = "")
  {
    string path = Path.Combine(folder, name);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    File.WriteAllText(path, text);
    File.SetLastWriteTimeUtc(path, written);
    return path;
  }

  private GeneralFormatConverter Converter(string input, RawDataType output, string outputFolder)
  {
    return new GeneralFormatConverter(input, output, outputFolder, true, true, true, true, true, true);
  }

  private static void Wait(GeneralFormatConverter converter)
  {
    for (int i = 0; i < 500 && converter.GetTotalProgress() < 100; ++i)
      Thread.Sleep(10);
    Assert.Equal(100, converter.GetTotalProgress());
  }

  /// <summary>
  /// The type comes from the name shape, and a T02 year is the file's write year. A matching name
  /// with no file on disk is UNKNOWN.
  /// </summary>
  [Fact]
  public void GetFileType_TellsEachTypeByName()
  {
    int year;
    Assert.Equal(RawDataType.T02, GeneralFormatConverter.GetFileType(Make("ABCD0457.t02"), out year));
    Assert.Equal(2024, year);
    Assert.Equal(RawDataType.ASHTECH, GeneralFormatConverter.GetFileType(Make("BABCDA24.075")));
    Assert.Equal(RawDataType.RINEX, GeneralFormatConverter.GetFileType(Make("abcd0750.24O")));
    Assert.Equal(RawDataType.QUARK, GeneralFormatConverter.GetFileType(Make("QABCDA24.075")));
    Assert.Equal(RawDataType.ATOM, GeneralFormatConverter.GetFileType(Make("GABCDA24.075")));
    Assert.Equal(RawDataType.SIRF, GeneralFormatConverter.GetFileType(Make("ABCD24031502.grw")));
    Assert.Equal(RawDataType.UNKNOWN, GeneralFormatConverter.GetFileType(Make("notes.txt")));
    Assert.Equal(RawDataType.UNKNOWN, GeneralFormatConverter.GetFileType(Path.Combine(folder, "BMISSA24.075")));
  }

  /// <summary>
  /// A B-file gives the lowercase station, day 075 and the session letter as a digit (C becomes 2),
  /// with one RINEX 2.12 file per ending.
  /// </summary>
  [Fact]
  public void Constructor_PlansRinexNamesInOutputFolder()
  {
    GeneralFormatConverter converter = Converter(Make("BABCDC24.075"), RawDataType.RINEX_212, Path.Combine(folder, "out"));

    string[] endings = { "o", "n", "g", "h", "b", "m", "l" };
    Assert.Equal(Array.ConvertAll(endings, e => Path.Combine(folder, "out", "abcd0752.24" + e)), converter.OutputFileList);
  }

  /// <summary>
  /// Session digit 0 is letter A, and a SIRF name carries yymmdd plus the session. T02 plans
  /// nothing, RINEX 3.00 keeps the input name first, and month 13 yields placeholders dddd and yy.
  /// An empty folder places outputs beside the input.
  /// </summary>
  [Theory]
  [InlineData("abcd0750.24o", RawDataType.ASHTECH, 6, "BABCDA24.075")]
  [InlineData("abcd0750.24o", RawDataType.SIRF, 1, "ABCD24031500.grw")]
  [InlineData("abcd0750.24o", RawDataType.T02, 0, null)]
  [InlineData("abcd0750.24o", RawDataType.RINEX_300, 8, "abcd0750.24o")]
  [InlineData("abcd0750.24o", RawDataType.RINEX_302, 13, "ABCD00XXX_R_20240750000_01D_30S_MO.RNX")]
  [InlineData("ABCD24031502.grw", RawDataType.RINEX_211, 6, "abcd0752.24o")]
  [InlineData("ABCD24133102.grw", RawDataType.RINEX_211, 6, "abcdddd2.yyo")]
  [InlineData("ABCD0457.T02", RawDataType.RINEX_211, 6, "abcd0457.24o")]
  public void OutputFormat_BuildsNamesFromInputName(string input, RawDataType output, int count, string first)
  {
    GeneralFormatConverter converter = Converter(Make(input), output, "");

    Assert.Equal(count, converter.OutputFileList.Count);
    if (count > 0)
      Assert.Equal(Path.Combine(folder, first), converter.OutputFilePath);
  }

  /// <summary>
  /// The thirteenth name is the met file, and a later OutputFolder change moves every output.
  /// </summary>
  [Fact]
  public void Rinex302_EndsWithMetFileAndFollowsOutputFolder()
  {
    GeneralFormatConverter converter = Converter(Make("BABCDA24.075"), RawDataType.RINEX_302, "");
    converter.OutputFolder = Path.Combine(folder, "moved");

    Assert.Equal(Path.Combine(folder, "moved", "ABCD00XXX_R_20240750000_01D_MM.RNX"), converter.OutputFileList[12]);
    Assert.All(converter.OutputFileList, name => Assert.StartsWith(Path.Combine(folder, "moved"), name));
  }

  /// <summary>
  /// Only existing outputs are listed. RINEX into its own folder plans the input itself, which is
  /// skipped, and the earlier list is emptied.
  /// </summary>
  [Fact]
  public void OutputExists_ListsExistingOutputsButNotTheInputItself()
  {
    string input = Make("abcd0750.24o");
    string existing = Make("out/BABCDA24.075");
    List<string> found = new List<string>();

    Assert.True(Converter(input, RawDataType.ASHTECH, Path.Combine(folder, "out")).OutputExists(ref found));
    Assert.Equal(new[] { existing }, found);
    Assert.False(Converter(input, RawDataType.RINEX, "").OutputExists(ref found));
    Assert.Empty(found);
  }

  /// <summary>
  /// Output 5 records the settings passed down: ASHTECH to RINEX 2.11, with GLONASS and optional
  /// fields off.
  /// </summary>
  [Fact]
  public void StartAsync_WritesEveryOutput()
  {
    GeneralFormatConverter converter = Converter(Make("BABCDA24.075"), RawDataType.RINEX_211, Path.Combine(folder, "out"));
    Directory.CreateDirectory(Path.Combine(folder, "out"));
    converter.UseGLONASS = false;
    converter.Info.Obs.IncludeOptional = false;

    converter.StartAsync();

    Wait(converter);
    Assert.Equal((int)ConversionError.ERROR_NO, converter.GetCompletCode());
    Assert.All(converter.OutputFileList, output => Assert.True(File.Exists(output)));
    string text = File.ReadAllText(converter.OutputFileList[5]);
    Assert.Contains("from: MASHTECH\nto: MRINEX\nrinex format: MRINEX_211\nopus mode: False", text);
    Assert.Contains("GLONASS False", text);
    Assert.Contains("optional fields False", text);
  }

  /// <summary>
  /// OPUS forces optional fields on, and unset header strings come through empty. A Met time one
  /// day after the 1970 epoch becomes 86400.
  /// </summary>
  [Fact]
  public void StartAsync_PassesHeaderDataAndOpusForcesOptionalFields()
  {
    GeneralFormatConverter converter = Converter(Make("GABCDA24.075"), RawDataType.RINEX_211_OPUS, "");
    converter.Info.Obs.MarkerName = "PILLAR 7";
    converter.Info.Obs.AntHeight = 1.5f;
    converter.Info.Obs.IncludeOptional = false;
    converter.Info.Nav.Comment = "nav note";
    converter.Info.Met.Time = new DateTime(1970, 1, 2);

    converter.StartAsync();

    Wait(converter);
    string text = File.ReadAllText(converter.OutputFilePath);
    Assert.Contains("from: MATOM", text);
    Assert.Contains("opus mode: True", text);
    Assert.Contains("marker name PILLAR 7; marker number ; observer ; receiver ; optional fields True", text);
    Assert.Contains("height 1.5", text);
    Assert.Contains("comment nav note", text);
    Assert.Contains("time 86400", text);
  }

  /// <summary>
  /// Matching formats copy instead, finishing before StartAsync returns since nothing waits. Only
  /// companion files that exist are copied.
  /// </summary>
  [Fact]
  public void StartAsync_CopiesWhenFormatsMatch()
  {
    string input = Make("abcd0750.24o", "obs");
    Make("abcd0750.24n", "nav");
    GeneralFormatConverter converter = Converter(input, RawDataType.RINEX, Path.Combine(folder, "copy"));
    Directory.CreateDirectory(Path.Combine(folder, "copy"));

    converter.StartAsync();

    Assert.Equal("obs", File.ReadAllText(Path.Combine(folder, "copy", "abcd0750.24o")));
    Assert.Equal("nav", File.ReadAllText(Path.Combine(folder, "copy", "abcd0750.24n")));
    Assert.False(File.Exists(Path.Combine(folder, "copy", "abcd0750.24g")));
    Assert.Equal(100, converter.GetTotalProgress());
  }

  /// <summary>
  /// When the output is the input itself, nothing is written, yet success shows at once.
  /// </summary>
  [Fact]
  public void StartAsync_LeavesInputAloneWhenOutputIsInput()
  {
    string input = Make("abcd0750.24o", "obs");
    GeneralFormatConverter converter = Converter(input, RawDataType.RINEX_211, "");

    converter.StartAsync();

    Assert.Equal(100, converter.GetTotalProgress());
    Assert.Equal((int)ConversionError.ERROR_NO, converter.GetCompletCode());
    Assert.Equal("obs", File.ReadAllText(input));
    Assert.Single(Directory.GetFiles(folder));
  }

  /// <summary>
  /// Writing into a missing folder fails with ERROR_WRITE_DISK.
  /// </summary>
  [Fact]
  public void StartAsync_ReportsWriteErrorForMissingFolder()
  {
    GeneralFormatConverter converter = Converter(Make("BABCDA24.075"), RawDataType.RINEX_211, Path.Combine(folder, "missing"));

    converter.StartAsync();

    Wait(converter);
    Assert.Equal((int)ConversionError.ERROR_WRITE_DISK, converter.GetCompletCode());
  }

  /// <summary>
  /// List settings made before and after AddFile both reach the converter, and an unknown file is
  /// refused.
  /// </summary>
  [Fact]
  public void List_AddsKnownFilesAndPassesSettingsOn()
  {
    GeneralFormatConverterList list = new GeneralFormatConverterList();
    list.UseSBAS = false;

    Assert.True(list.AddFile(Make("BABCDA24.075")));
    Assert.False(list.AddFile(Make("notes.txt")));
    list.OutputFormat = RawDataType.QUARK;
    list.OutputFolder = Path.Combine(folder, "out");
    list.UseQZSS = false;

    GeneralFormatConverter converter = Assert.Single(list);
    Assert.Equal(Path.Combine(folder, "out", "QABCDA24.075"), converter.OutputFilePath);
    Assert.False(converter.UseSBAS);
    Assert.False(converter.UseQZSS);
    Assert.True(converter.UseGPS);
  }

  /// <summary>
  /// Changing the clone leaves the original alone, and every field, Met included, carries over.
  /// </summary>
  [Fact]
  public void Clone_CopiesEveryHeaderIntoNewObjects()
  {
    AdditionalInfo info = new AdditionalInfo();
    info.Obs.AntNorth = 0.25f;
    info.Nav.RunBy = "me";
    info.Met.Zw = 3f;
    info.Met.Time = new DateTime(2020, 1, 1);

    AdditionalInfo copy = info.Clone();
    copy.Obs.AntNorth = 1f;
    copy.Nav.RunBy = "other";

    Assert.Equal(0.25f, info.Obs.AntNorth);
    Assert.Equal("me", info.Nav.RunBy);
    Assert.Equal(3f, copy.Met.Zw);
    Assert.Equal(info.Met.Time, copy.Met.Time);
  }
}
