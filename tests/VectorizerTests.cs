/*
 * Vectorizes an image with one horizontal and one vertical run of 0 pixels on a FOREGROUND field
 * and checks, within five seconds, that exactly two lines come back with the runs' end points.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using SELTANIA.Vision.Recognition;

namespace SELTANIA.Vision.Tests
{
	public class VectorizerTests
	{
		[Fact]
		public async Task vectorizeTracesEachStraightRunOnceAndEnds()
		{
			RImage image = new RImage(20, 12);
			for (int row = 0; row < 12; row++)
				for (int col = 0; col < 20; col++)
					image.setPixel(row, col, RImage.FOREGROUND);
			for (int col = 2; col <= 14; col++) image.setPixel(3, col, 0);
			for (int row = 5; row <= 9; row++) image.setPixel(row, 4, 0);

			// Task.Run lets the test stop waiting even while a vectorize that never ends keeps
			// running.
			Task<VectorizedImage> run = Task.Run(() => new Vectorizer().vectorize(image));
			// Without an end, vectorize never returns: wait a bounded time for it.
			Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(5))));

			SELTANIA.Vision.Util.Vector lines = (await run).getLines();
			Assert.Equal(2, lines.size());
			// Each end reads as column, row: the row 3 run spans columns 2 to 14, the column 4 run
			// rows 5 to 9.
			Assert.Equal("2 , 3 - 14 , 3", lines.elementAt(0).ToString());
			Assert.Equal("4 , 5 - 4 , 9", lines.elementAt(1).ToString());
		}
	}
}
