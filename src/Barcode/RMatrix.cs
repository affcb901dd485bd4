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
			if (rows != m2.rows || columns != m2.columns)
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
			double pivot;
			double value;
			int i;
			int j;
			int k;
			int n = rows;
			// Row and column 0 are unused padding so the loops can run from 1 to n.
			double[,] augmented = new double[n + 1, 2 * n + 2];
			for (i = 0; i < rows; i++)
			{
				for (j = 0; j < columns; j++)
				{
					augmented[i + 1, j + 1] = data[i, j];
				}
			}
			int cols = 2 * n;
			for (i = 1; i <= n; i++)
			{
				for (j = 1; j <= n; j++)
				{
					augmented[i, j + n] = 0;
				}
				augmented[i, i + n] = 1;
			}
			for (i = 1; i <= n; i++)
			{
				pivot = augmented[i, i];
				// A zero pivot is swapped with the next row below that has a non-zero entry in its
				// column; with none the matrix is singular and elimination stops early.
				if (pivot == 0)
				{
					k = i + 1;
					while (k <= n && augmented[k, i] == 0) k++;
					if (k > n)
						break;
					for (j = 1; j <= cols; j++)
					{
						value = augmented[i, j];
						augmented[i, j] = augmented[k, j];
						augmented[k, j] = value;
					}
					pivot = augmented[i, i];
				}
				for (j = 1; j <= cols; j++)
				{
					augmented[i, j] = augmented[i, j] / pivot;
				}
				for (k = 1; k <= n; k++)
				{
					if (k - i != 0)
					{
						value = augmented[k, i];
						for (j = 1; j <= cols; j++)
						{
							augmented[k, j] = augmented[k, j] - value * augmented[i, j];
						}
					}
				}
			}
			RMatrix matrix = new RMatrix(rows, columns);
			for (i = 0; i < rows; i++)
			{
				for (j = 0; j < columns; j++)
				{
					// The right half of the augmented augmented holds the inverse once every pivot has
					// been reduced to 1.
					matrix.data[i, j] = augmented[i + 1, j + 1 + n];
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
			RMatrix m = new RMatrix(rows, m2.columns);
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
