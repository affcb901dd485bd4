/*
 * Runs Sample.runTests with console output captured and, for each entry of Sample's private test
 * set, checks that one scan section starts with that file name, reports the expected barcode type
 * and holds no stack trace.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using SELTANIA.Vision;

// Scans share SystemProperties, the environment and the working directory of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELTANIA.Vision.Tests
{
	public class SampleTests
	{
		[Fact]
		public void runTestsReadsEveryFileOfTheTestSetWithItsType()
		{
			// Each entry holds a file name at index 0 and a symbology number at index 1.
			string[][] testSet = (string[][])typeof(Sample)
				.GetField("testSet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new Sample());
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			string workingDirectory = Directory.GetCurrentDirectory();
			try {
				Console.SetOut(output);
				// This lets the relative file names resolve beside the test binaries; the finally
				// block restores the console and the directory even if runTests throws.
				Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
				new Sample().runTests();
			} finally {
				Console.SetOut(console);
				Directory.SetCurrentDirectory(workingDirectory);
			}

			// Splitting gives the text before the first scan plus one piece for each scan, hence
			// testSet.Length + 1.
			string[] files = output.ToString().Split(new[] { "Scanning File: " }, StringSplitOptions.None);
			Assert.Equal(testSet.Length + 1, files.Length);
			for (int i = 0; i < testSet.Length; i++) {
				BarcodeData expected = new BarcodeData();
				expected.setSymbology(Convert.ToInt32(testSet[i][1]));
				string type = expected.ToString().Split('\n')[0];
				Assert.StartsWith(testSet[i][0], files[i + 1]);
				// Stack trace lines in .NET contain "  at ", so a caught exception printed during
				// a scan fails here.
				Assert.DoesNotContain("  at ", files[i + 1]);
				Assert.Contains("Barcode  found " + type + "\n", files[i + 1]);
			}
		}
	}
}
