namespace SELTANIA.Vision.Barcode
{
	/// <summary>
	/// A simple Matrix class for FP Operations
	/// </summary>
	internal class RMatrix
	{
		private int rows;
		private int columns;
		private double[,] data;
		/// <summary>
		/// Create a new matrix
		/// </summary>
		/// <param name="d">data</param>
		/// <param name="r">rows count</param>
		/// <param name="c">columns count</param>
		public RMatrix(double[,] d, int r, int c)
		{
			rows = r;
			columns = c;
			// The given array is stored by reference, so later changes by the caller show through.
			data = d;
		}
		/// <summary>
		/// Create a new matrix
		/// </summary>
		/// <param name="d">data</param>
		/// <param name="r">rows count</param>
		/// <param name="c">columns count</param>
		public RMatrix(int[,] d, int r, int c)
		{
			rows = r;
			columns = c;
			data = new double[rows, columns];
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					data[i, j] = d[i, j];
				}
			}
		}
		/// <summary>
		/// Creates an empty matrix
		/// </summary>
		/// <param name="prows">rows count</param>
		/// <param name="pcolumns">columns count</param>
		public RMatrix(int prows, int pcolumns)
		{
			rows = prows;
			columns = pcolumns;
			data = new double[rows, columns];
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					data[i, j] = 0;
				}
			}
		}
		/// <summary>
		/// Adds two matrices
		/// </summary>
		/// <param name="m2">The matrix to add</param>
		/// <returns></returns>
		public RMatrix add(RMatrix m2)
		{
			RMatrix m = new RMatrix(rows, columns);
			// Mismatched sizes return an all-zero matrix of this size rather than failing.
			if (rows != m2.rows || !(columns == m2.columns))
			{
				return m;
			}
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					m.data[i, j] = data[i, j] + m2.data[i, j];
				}
			}
			return m;
		}
		/// <summary>
		/// Gauss-Jordan inversion on a 1-based augmented array [A | I]; assumes a square matrix and
		/// swaps rows only for a zero pivot.
		/// </summary>
		public RMatrix invert()
		{
			double num;
			double num2;
			int num3;
			int num4;
			int num7;
			int num5 = rows;
			// Row and column 0 are unused padding so the loops can run from 1 to n.
			double[,] array = new double[num5 + 1, 2 * num5 + 2];
			for (num3 = 0; num3 < rows; num3++)
			{
				for (num4 = 0; num4 < columns; num4++)
				{
					array[num3 + 1, num4 + 1] = data[num3, num4];
				}
			}
			int num6 = 2 * num5;
			for (num3 = 1; num3 <= num5; num3++)
			{
				for (num4 = 1; num4 <= num5; num4++)
				{
					array[num3, num4 + num5] = 0;
				}
				array[num3, num3 + num5] = 1;
			}
			for (num3 = 1; num3 <= num5; num3++)
			{
				num = array[num3, num3];
				// A zero pivot is swapped with the next row below that has a non-zero entry in its
				// column; with none the matrix is singular and elimination stops early.
				if (num == 0)
				{
					num7 = num3 + 1;
					while (num7 <= num5 && array[num7, num3] == 0) num7++;
					if (num7 > num5)
						break;
					for (num4 = 1; num4 <= num6; num4++)
					{
						num2 = array[num3, num4];
						array[num3, num4] = array[num7, num4];
						array[num7, num4] = num2;
					}
					num = array[num3, num3];
				}
				for (num4 = 1; num4 <= num6; num4++)
				{
					array[num3, num4] = array[num3, num4] / num;
				}
				for (num7 = 1; num7 <= num5; num7++)
				{
					if (num7 - num3 != 0)
					{
						num2 = array[num7, num3];
						for (num4 = 1; num4 <= num6; num4++)
						{
							array[num7, num4] = array[num7, num4] - num2 * array[num3, num4];
						}
					}
				}
			}
			RMatrix matrix = new RMatrix(rows, columns);
			for (num3 = 0; num3 < rows; num3++)
			{
				for (num4 = 0; num4 < columns; num4++)
				{
					// The right half of the augmented array holds the inverse once every pivot has
					// been reduced to 1.
					matrix.data[num3, num4] = array[num3 + 1, num4 + 1 + num5];
				}
			}
			return matrix;
		}
		public RMatrix mult(double v)
		{
			RMatrix m = new RMatrix(rows, columns);
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					m.data[i, j] = v * data[i, j];
				}
			}
			return m;
		}
		public void setValue(int r, int c, double v)
		{
			data[r, c] = v;
		}
		public double getValue(int r, int c)
		{
			return data[r, c];
		}
		/// <summary>
		/// Assumes this matrix's column count equals m2's row count; the result is rows by
		/// m2.columns.
		/// </summary>
		public RMatrix mult(RMatrix m2)
		{
			RMatrix thisMatrix = this;
			RMatrix m = new RMatrix(thisMatrix.rows, m2.columns);
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < m2.columns; j++)
				{
					for (int k = 0; k < columns; k++)
					{
						m.data[i, j] += data[i, k] * m2.data[k, j];
					}
				}
			}
			return m;
		}
		public RMatrix transpose()
		{
			RMatrix m = new RMatrix(columns, rows);
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					m.data[j, i] = data[i, j];
				}
			}
			return m;
		}
	}
}
