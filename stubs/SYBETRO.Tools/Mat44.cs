// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SYBETRO.Tools.Math
{
    /// <summary>4x4 matrix in row-vector form (p' = p·M): the three vectors given are its first three rows.</summary>
    [Serializable]
    public class Mat44
    {
        private readonly double[,] _m = new double[4, 4];

        private Mat44() { }

        public Mat44(Vec3D row0, Vec3D row1, Vec3D row2)
        {
            Vec3D[] rows = { row0, row1, row2 };
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    _m[r, c] = rows[r][c];
            _m[3, 3] = 1;
        }

        public static Mat44 operator *(Mat44 a, Mat44 b)
        {
            var res = new Mat44();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    for (int k = 0; k < 4; k++)
                        res._m[r, c] += a._m[r, k] * b._m[k, c];
            return res;
        }

        /// <summary>The inverse by Gauss-Jordan elimination; throws if the matrix is singular.</summary>
        public Mat44 GetInverted()
        {
            var a = (double[,])_m.Clone();
            var inv = new Mat44();
            for (int i = 0; i < 4; i++) inv._m[i, i] = 1;
            for (int col = 0; col < 4; col++)
            {
                int pivot = Enumerable.Range(col, 4 - col).OrderByDescending(r => System.Math.Abs(a[r, col])).First();
                if (System.Math.Abs(a[pivot, col]) < 1E-14)
                    throw new InvalidOperationException("Matrix is singular and cannot be inverted.");
                for (int c = 0; c < 4; c++)
                {
                    (a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
                    (inv._m[col, c], inv._m[pivot, c]) = (inv._m[pivot, c], inv._m[col, c]);
                }
                double p = a[col, col];
                for (int c = 0; c < 4; c++) { a[col, c] /= p; inv._m[col, c] /= p; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col || a[r, col] == 0) continue;
                    double f = a[r, col];
                    for (int c = 0; c < 4; c++) { a[r, c] -= f * a[col, c]; inv._m[r, c] -= f * inv._m[col, c]; }
                }
            }
            return inv;
        }

        /// <summary>Writes the matrix as four text lines of four numbers, in the column-vector form (p' = M·p) the host reads.</summary>
        public void ToPwTxt(string filePath)
        {
            var lines = Enumerable.Range(0, 4).Select(r => string.Join(" ",
                Enumerable.Range(0, 4).Select(c => _m[c, r].ToString("R", CultureInfo.InvariantCulture))));
            File.WriteAllLines(filePath, lines);
        }
    }
}
