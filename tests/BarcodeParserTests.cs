/*
 * Tests the barcode parsers with synthetic bar widths built from each parser's own private pattern
 * tables, which are read by reflection. A pattern string's digits are module counts, turned into
 * widths of 3.0 pixels per module. Each parser is fed with init and then asked to parse. The cases
 * cover Code 128 set B, Code 39 with an unreadable character, getPattern with disagreeing start
 * widths, UPC-E number system 1, EAN-13 parity, and wrong check digits for EAN-8, UPC-A and UPC-E.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;
using SELTANIA.Vision.Barcode;

namespace SELTANIA.Vision.Tests
{
	// Bar widths as the reader hands them to a parser, built from the parsers' own pattern tables.
	public class BarcodeParserTests
	{
		private static object table(BarcodeParser parser, string name)
		{
			// Reads a private instance field by name; the callers cast it to the table type they
			// expect.
			return parser.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(parser);
		}

		// Three pixels a module, bars first.
		private static double[] widths(params string[] patterns)
		{
			// widths("211") gives 6, 3, 3.
			List<double> list = new List<double>();
			foreach (string pattern in patterns)
				foreach (char modules in pattern)
					list.Add((modules - '0') * 3.0);
			return list.ToArray();
		}

		private static string parse(BarcodeParser parser, double[] widths)
		{
			parser.init(widths);
			// A failed parse is reported as null, so tests can assert on a single value.
			return parser.parse() ? parser.getParsedCode() : null;
		}

		[Fact]
		public void code128SetBReadsTheVerticalBar()
		{
			Code128Parser parser = new Code128Parser();
			// The table is indexed by symbol value, so set128[33] is the pattern for value 33.
			string[] set128 = (string[])table(parser, "set128");
			// Start B (104), "A" (33), "|" (92); check (104 + 33 + 2 * 92) % 103 = 12.
			Assert.Equal("A|", parse(parser, widths("211214", set128[33], set128[92], set128[12], "2331112")));
		}

		[Fact]
		public void code39WithAnUnreadableLastCharacterIsNotRead()
		{
			// The same pattern opens and closes the code, with "1" gaps between characters. The
			// nine narrow elements before the closing pattern make up the character that must not
			// be read.
			string start = "121121211";
			Assert.Null(parse(new Code39Parser(), widths(start, "1", "211112112", "1", "111111111", "1", start)));
		}

		/// <summary>
		/// Exposes the protected getPattern, asking for four elements matched against a one-entry
		/// table.
		/// </summary>
		private class Probe : CodeEAN13Parser
		{
			public string next() { return getPattern(4, true, new string[] { "1111" }); }
		}

		[Fact]
		public void getPatternGivesNothingWhileTheStartWidthsDoNotAgree()
		{
			Probe probe = new Probe();
			// The start's second bar is four times its first: no module width can be learned.
			probe.init(new double[] { 3, 3, 12, 3, 3, 3, 3 });
			// A second call still gives "", so the first failure did not let a module width be
			// learned.
			Assert.Equal("", probe.next());
			Assert.Equal("", probe.next());
		}

		[Fact]
		public void upcENumberSystem1KeepsItsDigitAndCheck()
		{
			CodeUPCEParser parser = new CodeUPCEParser();
			// Tables are indexed [digit][1] for the digit's width pattern.
			string[][] odd = (string[][])table(parser, "setUPCEOdd");
			string[][] even = (string[][])table(parser, "setUPCEEven");
			// 1 123456 expands to 1 1234500006, check digit 2: parity OOEEOE in the system 1 table.
			double[] label = widths("111", odd[1][1], odd[2][1], even[3][1], even[4][1], odd[5][1], even[6][1], "111111");
			// The result has 12 digits: number system 1, the expanded 1234500006 and the check
			// digit 2.
			Assert.Equal("112345000062", parse(parser, label));
		}

		// 5 901234 123457; the left half's parity for the leading 5 is ABBAAB.
		private static double[] ean13(string parity, char check)
		{
			// Builds the start guard, six left digits from table A or B as the parity says, the
			// centre guard, the right digits 12345 plus the given check, and the end guard. Only
			// the parity and the check digit vary between calls.
			CodeEAN13Parser parser = new CodeEAN13Parser();
			string[][] a = (string[][])table(parser, "setEANLeftA");
			string[][] b = (string[][])table(parser, "setEANLeftB");
			string[][] right = (string[][])table(parser, "setEANRight");
			List<string> patterns = new List<string> { "111" };
			string left = "901234";
			for (int i = 0; i < 6; i++)
				patterns.Add((parity[i] == 'A' ? a : b)[left[i] - '0'][1]);
			patterns.Add("11111");
			foreach (char digit in "12345" + check)
				patterns.Add(right[digit - '0'][1]);
			patterns.Add("111");
			return widths(patterns.ToArray());
		}

		[Fact]
		public void ean13IsReadOnlyWithAKnownParityAndItsCheckDigit()
		{
			Assert.Equal("5901234123457", parse(new CodeEAN13Parser(), ean13("ABBAAB", '7')));
			// ABBBBB is not a parity the parser accepts, and 8 does not match the check digit 7;
			// both give null.
			Assert.Null(parse(new CodeEAN13Parser(), ean13("ABBBBB", '7')));
			Assert.Null(parse(new CodeEAN13Parser(), ean13("ABBAAB", '8')));
		}

		[Fact]
		public void ean8UpcAAndUpcEWithAWrongCheckDigitAreNotRead()
		{
			// The right half ends in 5 where the check digit 4 belongs.
			CodeEAN8Parser ean8 = new CodeEAN8Parser();
			string[][] a = (string[][])table(ean8, "setEANLeftA");
			string[][] right = (string[][])table(ean8, "setEANRight");
			// 9638507 has check digit 4.
			Assert.Null(parse(ean8, widths("111", a[9][1], a[6][1], a[3][1], a[8][1], "11111",
				right[5][1], right[0][1], right[7][1], right[5][1], "111")));

			CodeUPCAParser upca = new CodeUPCAParser();
			string[][] upcaLeft = (string[][])table(upca, "setUPCALeft");
			string[][] upcaRight = (string[][])table(upca, "setUPCARight");
			List<string> patterns = new List<string> { "111" };
			// 72527273070 has check digit 6.
			foreach (char digit in "725272")
				patterns.Add(upcaLeft[digit - '0'][1]);
			patterns.Add("11111");
			// The last digit is 5 where the check digit 6 belongs.
			foreach (char digit in "730705")
				patterns.Add(upcaRight[digit - '0'][1]);
			patterns.Add("111");
			Assert.Null(parse(upca, widths(patterns.ToArray())));

			CodeUPCEParser upce = new CodeUPCEParser();
			string[][] odd = (string[][])table(upce, "setUPCEOdd");
			string[][] even = (string[][])table(upce, "setUPCEEven");
			// 0 123456 has check digit 5 (EOOEEO); this parity says 4.
			Assert.Null(parse(upce, widths("111", even[1][1], odd[2][1], even[3][1], even[4][1], odd[5][1], odd[6][1], "111111")));
		}
	}
}
