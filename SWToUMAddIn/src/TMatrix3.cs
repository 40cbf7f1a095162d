using System;
using System.Linq;
using SolidWorks.Interop.sldworks;

namespace SWToUMAddIn
{
    /* 3D matrix definition
       with initialize and convert methods */
    public class TMatrix3
    {
        private int mSize = 3;
        public double[,] mArray;

        /// <summary>
        /// The array is always zero-filled by the runtime, so only aIsE=true needs the explicit
        /// fill.
        /// </summary>
        public TMatrix3(Boolean aIsE = false)
        {
            // Constructor
            mArray = new double[mSize, mSize];
            if (aIsE)
            {
                for (int i = 0; i < mSize; i++)
                {
                    for (int j = 0; j < mSize; j++)
                    {
                        if (i == j)
                        {
                            mArray[i, j] = 1;  // identy matrix, E
                        }
                        else
                        {
                            mArray[i, j] = 0;
                        }
                    }
                }
            }
        }


        public TMatrix3(TMatrix3 aMatrix)
        {
            // Constructor
            mArray = new double[aMatrix.mSize, aMatrix.mSize];
            // Loops over this instance's mSize, which is 3, so aMatrix must be at least 3x3.
            for (int i = 0; i < mSize; i++)
            {
                for (int j = 0; j < mSize; j++)
                {
                    mArray[i, j] = aMatrix[i, j];
                }
            }
        }

        public double this[int aNIndex,int aMIndex]
        {
            // from an 2d-array
            get {
                return mArray[aNIndex, aMIndex];
            }
            set {
                mArray[aNIndex, aMIndex] = value;
            }
        }

        /// <summary>
        /// aLineIndex must be 0..2 or the array access throws.
        /// </summary>
        public void FillLine(int aLineIndex, TVector aVector)
        {
            // write values to aLineIndex line from a vector
            for (int i = 0; i < mSize; i++)
            {
                mArray[aLineIndex, i] = aVector[i];
            }
        }


        /// <summary>
        /// Builds an orthonormal basis from ez and returns it transposed, so the basis vectors end
        /// up as columns. Normalizes ez in place, which changes the caller's vector.
        /// </summary>
        public TMatrix3 FillMatrixByZVector(TVector ez)
        {
            // Create a trasnformation matrix
            // transforms its rows from basic vectors 
            // ez is basic PATRAN vector
            ez.Normalize();
            FillLine(2, ez); //the third row contains basic PATRAN vector

            TVector selectedAxis = new TVector(0, 0, 1);
            //direction of new vector from PATRAN 

            TVector ex = new TVector(ez, selectedAxis);

            //error of vector multiply is very small => it will be ky == 0
            if (ex.Abs() < 0.1)
            {  // vector multiply
                selectedAxis = new TVector(0, 1, 0);
                ex = new TVector(ez, selectedAxis);
            }
            ex.Normalize();
            FillLine(0, ex); //the first matrix row;
            // ez and ex are unit and perpendicular, so their cross product is already unit length
            // and completes a right-handed frame.
            FillLine(1, ez.Multiply(ex)); //the second matrix row;

            return Transpose(); //R = Transpose (R);
        }

        /// <summary>
        /// Returns a new matrix and leaves this one unchanged. Only the entries below the diagonal
        /// are visited, so each pair is swapped once.
        /// </summary>
        public TMatrix3 Transpose()
        {
            TMatrix3 matrixTemp = new TMatrix3(this); // where save

            // transpose a matrix
            double tempDbl;
            for (int i = 0; i < mSize; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    // swap the elements across the main diagonal
                    tempDbl = matrixTemp[i, j];
                    matrixTemp[i, j] = matrixTemp[j, i];
                    matrixTemp[j, i] = tempDbl;
                }
            }

            return matrixTemp;
        }

        /// <summary>
        /// Returns this x aMatrix as a new matrix; neither operand is modified.
        /// </summary>
        public TMatrix3 Multiply(TMatrix3 aMatrix)
        {
            // this x aMatrix            
            TMatrix3 tempMatrix = new TMatrix3();
            tempMatrix[0, 0] = mArray[0, 0] * aMatrix[0, 0] + mArray[0, 1] * aMatrix[1, 0] + mArray[0, 2] * aMatrix[2, 0];
            tempMatrix[0, 1] = mArray[0, 0] * aMatrix[0, 1] + mArray[0, 1] * aMatrix[1, 1] + mArray[0, 2] * aMatrix[2, 1];
            tempMatrix[0, 2] = mArray[0, 0] * aMatrix[0, 2] + mArray[0, 1] * aMatrix[1, 2] + mArray[0, 2] * aMatrix[2, 2];

            tempMatrix[1, 0] = mArray[1, 0] * aMatrix[0, 0] + mArray[1, 1] * aMatrix[1, 0] + mArray[1, 2] * aMatrix[2, 0];
            tempMatrix[1, 1] = mArray[1, 0] * aMatrix[0, 1] + mArray[1, 1] * aMatrix[1, 1] + mArray[1, 2] * aMatrix[2, 1];
            tempMatrix[1, 2] = mArray[1, 0] * aMatrix[0, 2] + mArray[1, 1] * aMatrix[1, 2] + mArray[1, 2] * aMatrix[2, 2];

            tempMatrix[2, 0] = mArray[2, 0] * aMatrix[0, 0] + mArray[2, 1] * aMatrix[1, 0] + mArray[2, 2] * aMatrix[2, 0];
            tempMatrix[2, 1] = mArray[2, 0] * aMatrix[0, 1] + mArray[2, 1] * aMatrix[1, 1] + mArray[2, 2] * aMatrix[2, 1];
            tempMatrix[2, 2] = mArray[2, 0] * aMatrix[0, 2] + mArray[2, 1] * aMatrix[1, 2] + mArray[2, 2] * aMatrix[2, 2];
            return tempMatrix;
        }

        /// <summary>
        /// Returns aA x aB as a new matrix; this is not changed, and only aA and aB are read.
        /// </summary>
        public TMatrix3 Multiply(TMatrix3 aA, TMatrix3 aB)
        {
            // aA x aB
            TMatrix3 tempMatrix = new TMatrix3();
            tempMatrix[0, 0] = aA[0, 0] * aB[0, 0] + aA[0, 1] * aB[1, 0] + aA[0, 2] * aB[2, 0];
            tempMatrix[0, 1] = aA[0, 0] * aB[0, 1] + aA[0, 1] * aB[1, 1] + aA[0, 2] * aB[2, 1];
            tempMatrix[0, 2] = aA[0, 0] * aB[0, 2] + aA[0, 1] * aB[1, 2] + aA[0, 2] * aB[2, 2];

            tempMatrix[1, 0] = aA[1, 0] * aB[0, 0] + aA[1, 1] * aB[1, 0] + aA[1, 2] * aB[2, 0];
            tempMatrix[1, 1] = aA[1, 0] * aB[0, 1] + aA[1, 1] * aB[1, 1] + aA[1, 2] * aB[2, 1];
            tempMatrix[1, 2] = aA[1, 0] * aB[0, 2] + aA[1, 1] * aB[1, 2] + aA[1, 2] * aB[2, 2];

            tempMatrix[2, 0] = aA[2, 0] * aB[0, 0] + aA[2, 1] * aB[1, 0] + aA[2, 2] * aB[2, 0];
            tempMatrix[2, 1] = aA[2, 0] * aB[0, 1] + aA[2, 1] * aB[1, 1] + aA[2, 2] * aB[2, 1];
            tempMatrix[2, 2] = aA[2, 0] * aB[0, 2] + aA[2, 1] * aB[1, 2] + aA[2, 2] * aB[2, 2];
            return tempMatrix;
        }

        /// <summary>
        /// Sum of the absolute values of all nine entries. Example: the identity gives 3.
        /// </summary>
        public double Norm()
        {
            return Math.Abs(mArray[0, 0]) + Math.Abs(mArray[0, 1]) + Math.Abs(mArray[0, 2]) +
				   Math.Abs(mArray[1, 0]) + Math.Abs(mArray[1, 1]) + Math.Abs(mArray[1, 2]) +
				   Math.Abs(mArray[2, 0]) + Math.Abs(mArray[2, 1]) + Math.Abs(mArray[2, 2]);
        }
    }
}
