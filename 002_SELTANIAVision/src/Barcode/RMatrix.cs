namespace SELTANIA.Vision.Barcode
{
    /// <summary>
    /// Small dense matrix of doubles. Only the storage given or created here is used, with no
    /// bounds beyond the array's own.
    /// </summary>
    class RMatrix
    {
        // Number of rows.
        private int rows;

        // Number of columns.
        private int columns;

        // storage for the matrix
        private double[,] data;

        //------------------------------------------------------------
        // Create a new matrix with the specified rows and columns
        // using the passed array as its storage.
        //------------------------------------------------------------
        public RMatrix(double[,] d,int r,int c)
        {
            rows = r;
            columns = c;
            // The array is used as is, not copied, so later changes through either reference are
            // shared.
            data = d;
        }

    //------------------------------------------------------------
    // Create a new matrix as a copy of a 2D int array.
    //------------------------------------------------------------
    public RMatrix(int[,] d,int r,int c) 
        {
            rows = r;
            columns = c;
            data = new double[rows,columns];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    data[row,col] = d[row,col];
                }
            }
        }

        //------------------------------------------------------------
        // Create a new matrix with the specified rows and columns,
        // initially zero.
        //------------------------------------------------------------
        public RMatrix(int prows,int pcolumns) 
        {
            rows = prows;
            columns = pcolumns;
            data = new double[rows,columns];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    data[row,col] = 0;
                }
            }
        }

        //------------------------------------------------------------
        // Return the matrix that is this matrix + m2.
        //------------------------------------------------------------
        public RMatrix add(RMatrix m2) 
        {
            RMatrix sum = new RMatrix(rows, columns); // Build answer

            // If the sizes differ, the all-zero matrix is returned and no error is raised.
            if ((rows == m2.rows) && (columns == m2.columns)) 
                {
                    for (int row = 0; row < rows; row++)
                    {
                        for (int col = 0; col < columns; col++)
                        {
                            sum.data[row,col] = data[row,col] + m2.data[row,col];
                        }
                    }
                }
            return sum;
        }

//------------------------------------------------------------
//Return the inverse of this matrix
//Algortime used : Gauss inversion with gauss-jordan elimination
//------------------------------------------------------------
    public RMatrix invert()
    {
            // Initialize and load the matrix to be inverted.
            int n = rows;
            // The working array is 1-based with a spare row and column 0. The left half holds the
            // matrix and the right half starts as the identity, giving width 2n+2.
            double[,] a = new double[n + 1, 2 * n + 2];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    a[i + 1, j + 1] = data[i, j];
                }
            }

            // Zero the area that will eventually hold the inverse.
            int cols = 2 * n;
            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= n; j++)
                {
                    a[i, j + n] = 0; //zero;
                }

                a[i, i + n] = 1; // one;
            }

            // The incremental Gauss-Jordan.
            for (int l = 1; l <= n; l++)
            {
                double pivot = a[l, l];
                if (pivot == 0) //zero
                {
                    // A zero on the diagonal is swapped with the next row below that has a
                    // non-zero entry in column l; with none the matrix is singular and elimination
                    // stops.
                    int r = l + 1;
                    while (r <= n && a[r, l] == 0) r++;
                    if (r > n) break;
                    for (int j = 1; j <= cols; j++)
                    {
                        double t = a[l, j];
                        a[l, j] = a[r, j];
                        a[r, j] = t;
                    }
                    pivot = a[l, l];
                }

                for (int j = 1; j <= cols; j++)
                {
                    a[l, j] = a[l, j] / pivot;
                }

                for (int k = 1; k <= n; k++)
                {
                    // Every other row is cleared in column l, above and below the pivot, which is
                    // Gauss-Jordan rather than back-substitution.
                    if (k - l != 0)
                    {
                        double c = a[k, l];
                        for (int j = 1; j <= cols; j++)
                        {
                            a[k, j] = a[k, j] - (c * a[l, j]);
                        }
                    }
                }
            }
            // Build the inverse matrix to return
            RMatrix result = new RMatrix(rows, columns);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    // Reads the right half. This assumes a square matrix, since n is taken from
                    // rows.
                    result.data[i, j] = a[i + 1, j + 1 + n];
                }
            }
            return result;
    }

    //------------------------------------------------------------
    // Return a new matrix that is this matrix muliplied by the
    // constant v.
    //------------------------------------------------------------
    public RMatrix mult(double v) 
        {
            RMatrix prod = new RMatrix(rows, columns); // Build answer

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    prod.data[row,col] = v * data[row,col];
                }
            }
            return prod;
        }

//------------------------------------------------------------
// Set the value at row r, column c to be the value v.
//------------------------------------------------------------
public void setValue(int r, int c, double v) 
    {
        data[r,c] = v;
    }

    //------------------------------------------------------------
    // Get the value at row r, column c.
    //------------------------------------------------------------
    public double getValue(int r, int c) 
        {
            return data[r,c];
        }

    //------------------------------------------------------------
    // Returns the transpose of this matrix
    //------------------------------------------------------------
    public RMatrix transpose()
    {
        // Result has swapped dimensions; for example a 2x3 matrix becomes 3x2.
        RMatrix result = new RMatrix(columns, rows);
        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < columns; col++)
            {
                result.data[col,row] = data[row,col];
            }
        }
            return result;
    }
    }
}
