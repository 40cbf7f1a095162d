/*
 * Represents a 3D point or direction with public components. Normalize, Sub and Add change this
 * vector in place, while the cross and matrix products return new vectors. The matrix and curve
 * classes use it for positions and axes, and each vector is written as "  x,y,z;".
 */
using System;
using System.Linq;
using SolidWorks.Interop.sldworks;

namespace SWToUMAddIn
{
    /*  3D point/vector definition
        with initialize and convert methods  */
    public class TVector
    {

        public double mX;
        public double mY;
        public double mZ;

        public TVector(double aX, double aY, double aZ)
        {
            mX = aX;
            mY = aY;
            mZ = aZ;
        }

        public TVector(Vertex aVertex)
        {


            // Reads the first three entries of the returned point array as x, y and z.
            double[] pointData = aVertex.GetPoint();
            mX = pointData[0];
            mY = pointData[1];
            mZ = pointData[2];
        }

        public TVector(TVector aVector)
        {
            mX = aVector.mX;
            mY = aVector.mY;
            mZ = aVector.mZ;
        }

        public TVector()
        {
            mX = 0;
            mZ = 0;
            mY = 0;
        }

        /// <summary>
        /// Cross product of the two arguments: (1,0,0) and (0,1,0) give (0,0,1). Order matters, and
        /// swapping the arguments negates the result.
        /// </summary>
        public TVector(TVector aVector1, TVector aVector2)
        {
            // Multiply constructor for vector multiplication
            // (this = Vector1 x Vector2)
            this.mX = aVector1.mY * aVector2.mZ - aVector1.mZ * aVector2.mY;
            this.mY = aVector1.mZ * aVector2.mX - aVector1.mX * aVector2.mZ;
            this.mZ = aVector1.mX * aVector2.mY - aVector1.mY * aVector2.mX;
        }

        public double this[int index]
        {
            // like aVector[index]
            get
            {    // from an 3d-array
                // Read-only; an index outside 0 to 2 returns 0 instead of throwing, so aVector[3]
                // is 0.
                switch (index)
                {
                    case 0:
                        return mX;
                    case 1:
                        return mY;
                    case 2:
                        return mZ;
                    default:
                        return 0;
                }
            }
        }


        public override string ToString()
        {
            return "  " + GlobalTools.DoubleToString(mX) + "," +
                    GlobalTools.DoubleToString(mY) + "," +
                    GlobalTools.DoubleToString(mZ) + ";";

        }

        /// <summary>
        /// Same cross product as the two-vector constructor, with this on the left; neither operand
        /// is changed.
        /// </summary>
        public TVector Multiply(TVector aVector)
        {
            // this x aVector 
            return new TVector(this.mY * aVector.mZ - this.mZ * aVector.mY,
                               this.mZ * aVector.mX - this.mX * aVector.mZ,
                               this.mX * aVector.mY - this.mY * aVector.mX);
        }

        /// <summary>
        /// False multiplies the matrix by this as a column, each result component being a row dot
        /// product; true uses the matrix columns instead, which is the transpose. A 90° rotation
        /// about z with rows (0,-1,0), (1,0,0), (0,0,1) maps (1,0,0) to (0,1,0) with false and to
        /// (0,-1,0) with true.
        /// </summary>
        public TVector Multiply(TMatrix3 aMatrix, Boolean TransposeMatrix)
        {
            // (this)T x aMatrix
            if (TransposeMatrix)
            {
                return new TVector(aMatrix[0, 0] * mX + aMatrix[1, 0] * mY + aMatrix[2, 0] * mZ,
                    aMatrix[0, 1] * mX + aMatrix[1, 1] * mY + aMatrix[2, 1] * mZ,
                    aMatrix[0, 2] * mX + aMatrix[1, 2] * mY + aMatrix[2, 2] * mZ);
            }

            return new TVector(aMatrix[0, 0] * mX + aMatrix[0, 1] * mY + aMatrix[0, 2] * mZ,
                    aMatrix[1, 0] * mX + aMatrix[1, 1] * mY + aMatrix[1, 2] * mZ,
                    aMatrix[2, 0] * mX + aMatrix[2, 1] * mY + aMatrix[2, 2] * mZ);
        }

        public double Abs()
        {
            // the part length of the direction vector
            return Math.Sqrt(mX * mX + mY * mY + mZ * mZ);
        }

        /// <summary>
        /// Returns the length before scaling: (3,0,4) returns 5 and becomes (0.6,0,0.8). A zero or
        /// NaN length leaves the vector unchanged.
        /// </summary>
        public double Normalize()
        {
            // all vector component divide with vector part length
            // normalized vector part length = 1;
            double tempAbs = Abs();
            if ((tempAbs != 0) & (!double.IsNaN(tempAbs)))
            {
                mX *= 1 / tempAbs;
                mY *= 1 / tempAbs;
                mZ *= 1 / tempAbs;
            }
            return tempAbs;
        }

        public void Sub(TVector aVector)
        {
            //this = this - aVector
            mX -= aVector.mX;
            mY -= aVector.mY;
            mZ -= aVector.mZ;
        }

        /// <summary>
        /// Overwrites this with the sum, so this may also be one of the operands.
        /// </summary>
        public void Add(TVector aVector1, TVector aVector2)
        {
            //this = aVector1 + aVector2
            mX = aVector1.mX + aVector2.mX;
            mY = aVector1.mY + aVector2.mY;
            mZ = aVector1.mZ + aVector2.mZ;
        }

        public void Add(TVector aVector)
        {
            //this = this + aVector
            mX += aVector.mX;
            mY += aVector.mY;
            mZ += aVector.mZ;
        }


    }
}
