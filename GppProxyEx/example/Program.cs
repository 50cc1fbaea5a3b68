/*
 * Converts raw GNSS files from the command line: the first argument names the output RawDataType,
 * the second the output folder, and the rest are inputs. Each accepted input gets its own clone of
 * the shared header data and lists its planned outputs, marking those already on disk. It is then
 * started and polled until progress reaches 100, and its completion code is printed by name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GppProxyEx;

namespace GppProxyExExample
{
  /*
   * Converts raw files: OUTPUT_FORMAT OUTPUT_FOLDER INPUT...
   * OUTPUT_FORMAT is a RawDataType name such as RINEX_211.
   */
  class Program
  {
    static int Main(string[] args)
    {
      if (args.Length < 3)
      {
        Console.Error.WriteLine("usage: OUTPUT_FORMAT OUTPUT_FOLDER INPUT...");
        return 2;
      }

      GeneralFormatConverterList list = new GeneralFormatConverterList();
      // Enum.Parse throws for a name that is not a RawDataType member.
      list.OutputFormat = (RawDataType)Enum.Parse(typeof(RawDataType), args[0]);
      list.OutputFolder = args[1];
      for (int i = 2; i < args.Length; ++i)
      {
        if (!list.AddFile(args[i]))
          Console.WriteLine("{0}: unknown type, refused", args[i]);
      }

      AdditionalInfo info = new AdditionalInfo();
      info.Obs.RunBy = info.Nav.RunBy = info.Met.RunBy = Environment.UserName;
      foreach (GeneralFormatConverter file in list)
      {
        file.Info = info.Clone();
        Console.WriteLine("{0}: {1}", file.InputFilePath, file.InputFormat);
        List<string> existingFileList = new List<string>();
        file.OutputExists(ref existingFileList);
        foreach (string output in file.OutputFileList)
          Console.WriteLine("  {0}{1}", output, existingFileList.Contains(output) ? " (exists)" : "");

        file.StartAsync();
        while (file.GetTotalProgress() < 100)
          Thread.Sleep(10);
        Console.WriteLine("  {0}", (ConversionError)file.GetCompletCode());
      }
      return 0;
    }
  }
}
