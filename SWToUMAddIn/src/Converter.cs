/*
 * Exports the active SolidWorks part or assembly to a text file. The file holds a header, then one
 * block per solid body with its position, mass properties, material colour, triangle mesh and edge
 * curves; for assemblies, nested opening and closing lines follow the component tree. The
 * constructor opens the file and wires a shared BackgroundWorker to ConverterWork and to a wait
 * form. RunConvert starts the worker, blocks on that form's modal dialog, then closes the file and
 * lists the models that failed. On the worker thread, ConverterWork hands each body to
 * SaveSingleBody, whose GetBodyImage builds the mesh through GetGeometryPoints and SelectPoints
 * and the curves through ScanFace and IndexOfEdge, passing data through mEdges, mFaces and UMFace
 * one body at a time and polling CheckCancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Globalization;
using System.ComponentModel;
using System.Text;

namespace SWToUMAddIn
{
    /// <summary>
    /// One instance serves one conversion: the constructor opens the output file and registers
    /// handlers on a fresh worker, and the run closes that file, so a second RunConvert on the same
    /// instance finds the writer already closed.
    /// </summary>
    class Converter
    {
        /// <summary>
        /// Read by ConverterWork on the worker thread. The constructor takes it by ref, but it only
        /// keeps the reference and never reassigns the caller's variable.
        /// </summary>
        private SolidWorks.Interop.sldworks.IModelDoc2 mActiveDocument;

        // Пишет в файл
        private StreamWriter mFileWriter;

        // Документ сборка или деталь
        // true - сборка
        private bool mDocumentIsAssembly;

        // Позиция итерации
        private int mPartIndex;

        // Количество частей для итераии
        private int mPartCount;

        // Список логических кривых
        private List<T3DCurve> mEdges;

        // Список граней детали
        private List<TFace> mFaces;

        // Текущая грань
        private TFace UMFace;

        // Список не конвертированных
        private List<string> mErrorPartList;

        // Окно отображения процесса конвертирования детали
        private PartWaitForm mPartWaitForm; 

        /// <summary>
        ///  Окно отображения процесса конвертирования сборки
        /// </summary>
        private AssemblyWaitForm mAssemblyWaitForm;

        //Аргумент
        private DoWorkEventArgs mWorkEvent;

        /// <summary>
        /// Проверка на отмену
        /// </summary>
        /// <returns></returns>
        private Boolean CheckCancel()
        {
            // Polled inside almost every loop so a cancel request stops the export quickly.
            // Setting Cancel on the stored event arguments marks the worker run as cancelled for
            // its completion handlers. mWorkEvent is read only when a cancel is pending, and
            // ConverterWork assigns it before calling anything else.
            if (GlobalTools.globalBackgroundWorker.CancellationPending)
            {
                // Отменить background worker thread
                mWorkEvent.Cancel = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Создет конвертер
        /// </summary>
        /// <param name="aFileName"></param>
        /// <param name="aActiveDocument"></param>
        public Converter(String aFileName, ref SolidWorks.Interop.sldworks.IModelDoc2 aActiveDocument)
        {
            // The outer catch covers file creation. If the StreamWriter cannot be made,
            // mFileWriter stays null and RunConvert returns at once. The false argument overwrites
            // any existing file, and Encoding.UTF8 writes a byte order mark first.
            try
            {
                // Файл для записи

                mFileWriter = new System.IO.StreamWriter(aFileName, false,Encoding.UTF8);
                mPartCount = 0;
                mActiveDocument = aActiveDocument;

                try
                {

                    // Each converter replaces the global worker, so handlers from an earlier
                    // converter are not attached to this one. ConverterWork becomes its DoWork
                    // handler, and progress and cancellation are enabled for the wait forms.
                    GlobalTools.globalBackgroundWorker = new BackgroundWorker();

                    GlobalTools.globalBackgroundWorker.WorkerReportsProgress = true;
                    GlobalTools.globalBackgroundWorker.WorkerSupportsCancellation = true;


                    GlobalTools.globalBackgroundWorker.DoWork +=
                    new DoWorkEventHandler(ConverterWork);

                    // Cleared before every run, so a flag left from an earlier export is not read
                    // as this run's outcome.
                    GlobalTools.globalSaveFileDone = false;

                    mErrorPartList = new List<string>();


                    //Создать диалоговые формы
                    mDocumentIsAssembly = (aActiveDocument.GetType() ==  (int)swDocumentTypes_e.swDocASSEMBLY);

                    // mDocumentIsAssembly comes from the SolidWorks document type returned by
                    // IModelDoc2.GetType, not from object.GetType. Only the form for that type is
                    // created and wired, and RunConvert shows the same one, so the other form
                    // field stays null.
                    if (mDocumentIsAssembly)
                    {
                        mAssemblyWaitForm = new AssemblyWaitForm();
                        //Добавить обработчики событий
                        GlobalTools.globalBackgroundWorker.ProgressChanged +=
                            new ProgressChangedEventHandler(mAssemblyWaitForm.WorkerProgressChanged);

                        GlobalTools.globalBackgroundWorker.RunWorkerCompleted +=
                            new RunWorkerCompletedEventHandler(mAssemblyWaitForm.RunWorkerCompleted);


                    }
                    else
                    {

                        mPartWaitForm = new PartWaitForm();
                        //Добавить обработчики событий
                        GlobalTools.globalBackgroundWorker.ProgressChanged +=
                            new ProgressChangedEventHandler(mPartWaitForm.WorkerProgressChanged);

                        GlobalTools.globalBackgroundWorker.RunWorkerCompleted +=
                            new RunWorkerCompletedEventHandler(mPartWaitForm.RunWorkerCompleted);

                    }
                }
                catch (Exception ex)
                {
                    // An error here leaves the writer open but some fields unset. The message box
                    // only reports the error, and the constructor still returns.
                    System.Windows.Forms.MessageBox.Show("Create converter data: " + ex.Message, "UM Converter", MessageBoxButtons.OK,
                              MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Create Converter exeption:" + ex.Message, "UM Converter", MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
            }
        }

        // Запуск конвертирования
        public void RunConvert()
        {
            // The file could not be opened: the constructor has said so, and nothing is saved.
            if (mFileWriter == null)
            {
                // globalSaveFileDone stays false, so code reading it sees that no file was
                // produced.
                GlobalTools.globalSaveFileDone = false;
                return;
            }

            // SaveSingleBody sets this to each body's name as it starts writing that body.
            GlobalTools.globalCurrentPartName = String.Empty;

            // Запустить background worker
            GlobalTools.globalBackgroundWorker.RunWorkerAsync();

            // Показать форму "Please wait". Данный метод блокут main thread
            if (mDocumentIsAssembly)
                mAssemblyWaitForm.ShowDialog();
            else
                mPartWaitForm.ShowDialog();

            //Закрытия файла
            if (mFileWriter.BaseStream != null)
            {
                // StreamWriter.BaseStream becomes null once the writer is closed. ConverterWork
                // closes it on a complete run, so this check closes it only after a cancelled or
                // failed run.
                mFileWriter.Close();
            }

            //Отобразить ошибки конвертирования
            if (mErrorPartList.Count > 0)
            {
                // Builds one line per failed model. For the list ["A", "B.Body1"], the message is
                // "A\nB.Body1\n", with one entry per failure, so a name can repeat.
                String AMessage = String.Empty;
                foreach (var s in mErrorPartList)
                {
                    AMessage += s + "\n";

                }
                // Emptied after display so the same failures are not shown again by a later call.
                mErrorPartList.Clear();
                MessageBox.Show(AMessage, "Can't save models", MessageBoxButtons.OK,
                             MessageBoxIcon.Information);

            }
        }

        // Записть строку
        public void AddStr(String aValue)
        {
            try
            {
                // Each call writes one line followed by the line terminator. A write error is
                // shown in a message box and swallowed, so the export goes on with the next line.
                mFileWriter.WriteLine(aValue);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Add string: " + ex.Message, "UM Converter", MessageBoxButtons.OK,
                          MessageBoxIcon.Error);
            }
        }

    

        /// <summary>
        /// Удельная цена
        /// </summary>
        /// <param name="aModelDocExt"></param>
        /// <returns></returns>
        public double GetDensity(ModelDocExtension aModelDocExt)
        {
            // 7800 is returned when the extension is null, when no mass array comes back, or when
            // any exception is thrown.
            double Result = 7800;
            try
            {
                if(aModelDocExt != null)
                {
                    int AStatus = 0;
                    // The status value returned by reference is not inspected; only a null array
                    // falls back to the default.
                    double[] AValue = (double[])aModelDocExt.GetMassProperties(1, ref  AStatus);

                    if(AValue != null)
                    {
                        // Element 5 divided by element 3 is taken as mass over volume. For
                        // example, 2.7 and 0.001 give 2700. A zero volume gives infinity or NaN
                        // rather than an exception, because this is double division.
                        Result = AValue[5] / AValue[3];
                    }
                   

                        
                }
                return Result;
            }
            catch (Exception)
            {
                return 7800;
                
            }

        }


        /// <summary>
        ///  Получить цвет из цветового массива
        /// </summary>
        /// <param name="aColorValue"></param>
        /// <returns></returns>
        public String GetColor(double[] aColorValue)
        {
            if(aColorValue != null)
            {
                // Each of the first three components is scaled from 0–1 to 0–255 and rounded, then
                // packed with the first in the low byte and the third in the high byte. For [1,
                // 0.5, 0], this gives 255 + (128 << 8) = 33023, because Math.Round(127.5) rounds
                // to the even 128.
                int ResultColor = Convert.ToInt32(Math.Round(aColorValue[0] * 255));
                ResultColor += (Convert.ToInt32(Math.Round(aColorValue[1] * 255))) << 8;
                ResultColor += (Convert.ToInt32(Math.Round(aColorValue[2] * 255))) << 16;


                // Цвет графической детали: Обычный[12566463, 0, 0, 0, 100, 1]
                             //  Остальных цвето: Цвет фона[0,0,0,0, k*41%, 1], k = 1, 7
                             //                   Цвет геометрии[16777215, 0, 0, 0, k*41%, 1], k = 1, 7
                return Convert.ToString(ResultColor, CultureInfo.InvariantCulture) + ",0,0,0,100,1";
            }
            // A null colour array yields this fixed default string, with the same five trailing
            // fields as the computed case.
            return "12566463,0,0,0,100,1";
        }

        /// <summary>
        /// Получить количество деталей для конвертирования сборки
        /// </summary>
        /// <param name="aComponent"></param>
        /// <param name="aCount"></param>
        public void GetPartCount(Component2 aComponent,  ref int aCount)
        {
            // Counts bodies, not components, because SaveSingleBody reports progress once per body
            // and divides by this total. Any exception, including one from a component without a
            // child array, is swallowed and leaves aCount with whatever was added so far.
            try
            {
                // Дети подсборки
                foreach (Component2 ChComp in (object[])aComponent.GetChildren())
                {
                    if (CheckCancel())
                        return;
                    // Если у детей нет детей, то это элементарная деталь
                    // спускаемся вниз по дереву
                   
                        if (ChComp.IGetChildrenCount() == 0)
                        {
                            // Only leaves are counted. The recursion below still visits every
                            // child, so nested subassemblies at any depth contribute.
                            object[] AObjs = ChComp.GetBodies2((int)swBodyType_e.swAllBodies);
                            // A suppressed component has no bodies.
                            if (AObjs != null)
                                aCount += AObjs.Length;

                        }
                        // Разобрать всех детей
                        GetPartCount(ChComp, ref aCount);
                    
                   
                }
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Индекс логической кривой(ребра) в массиве логических кривых(ребер)
        /// </summary>
        /// <param name="aCurve"></param>
        /// <returns></returns>
        public int IndexOfEdge(T3DCurve aCurve)
        {
            // Returns the position of the first stored curve that EqualTo reports as equal;
            // otherwise it appends the curve and returns the new last index. An edge shared by two
            // faces is therefore stored once, and both faces refer to it. The search is linear
            // over all curves of the current body.
            for (int I = 0; I < mEdges.Count; I++)
            {
                if (mEdges[I].EqualTo(aCurve))
                {
                    return I;
                }

            }
            mEdges.Add(aCurve);
            return mEdges.Count - 1;
        }

        /// <summary>
        /// Разобрать грань детали
        /// </summary>
        /// <param name="aFace"></param>
        public void ScanFace(Face2 aFace)
        {

            // Fills UMFace.mEdges with one curve index per edge of the face, in the order GetEdges
            // returns them. It relies on GetBodyImage having set UMFace and reset mEdges for the
            // current body.
            object[] AEdges = (object[])aFace.GetEdges();

            Edge AEdge = null;

            // One slot per edge. A slot skipped by the continue below keeps its default 0.
            UMFace.mEdges = new int[AEdges.Length];

            for (int I = AEdges.GetLowerBound(0); I <= AEdges.GetUpperBound(0); I++)
            {
                if (CheckCancel())
                    return;

                AEdge = (Edge)AEdges[I];

                //Кривая ребра
                Curve ACurve = AEdge.GetCurve();

                // Логичксая кривая ребра
                T3DCurve LTCurve = null;
                if (ACurve != null)
                {
                    if (CheckCancel())
                        return;

                    LTCurve = new T3DCurve();

                    // Параметрическое представление ребра
                    // В общем случае это собственный параметр кривых

                    double[] ACurveParam = AEdge.GetCurveParams2();

                    // The code reads elements 0–2 and 3–5 of this array as the edge's start and
                    // end points, and 6–7 as its parameter range. The circle branch later
                    // recomputes the range.
                    LTCurve.TMin = ACurveParam[6];
                    LTCurve.TMax = ACurveParam[7];

                    if (ACurve.IsLine())
                    {
                        if (CheckCancel())
                            return ;

                        LTCurve.mType = TCurveType.ctLine;

                        // Для отрезка прямой параметры ребра - координаты концов

                        TLineParam ArCurve = new TLineParam();
                        // A line is stored only by its two end vertices, so its parameter range is
                        // not needed to rebuild it.
                        ArCurve.mStartPoint = new TVector(AEdge.IGetStartVertex());
                        ArCurve.mEndPoint = new TVector(AEdge.IGetEndVertex());

                        LTCurve.mCurveParam = ArCurve;
                    }
                    else if (ACurve.IsEllipse())
                    {
                        if (CheckCancel())
                            return;

                        LTCurve.mType = TCurveType.ctEllipse;

                        // The code reads the centre from elements 0–2, a radius from 3, a
                        // direction from 4–6, a second radius from 7 and a second direction from
                        // 8–10.
                        double[] AParams = ACurve.GetEllipseParams();

                        TEllipseParam ArCurve = new TEllipseParam();

                        // Параметры кривой
                        ArCurve.mR = new TVector(AParams[0], AParams[1], AParams[2]);
                        ArCurve.mRadius = AParams[3];
                        ArCurve.mRadius2 = AParams[7];


                        // Направляющие векторы
                        TVector AVectorZ = new TVector(AParams[4], AParams[5], AParams[6]);
                        TVector AVectorY = new TVector(AParams[8], AParams[9], AParams[10]);

                        // Матрица локального базиса
                        ArCurve.A01 = new TMatrix3(false);


                        // The two directions and their product form the three rows. The transpose
                        // that follows turns them into the columns of the local basis.
                        ArCurve.A01.FillLine(0, AVectorZ);
                        ArCurve.A01.FillLine(1, AVectorY);
                        ArCurve.A01.FillLine(2, AVectorZ.Multiply(AVectorY));

                        ArCurve.A01 = ArCurve.A01.Transpose();



                        LTCurve.mCurveParam = ArCurve;
                    }
                    else if (ACurve.IsCircle())
                    {
                        if (CheckCancel())
                            return;

                        // Circles are written as arcs. mRadius2 holds the sweep in degrees, not a
                        // radius.
                        LTCurve.mType = TCurveType.ctArc;

                        double[] AParams = ACurve.CircleParams;

                        TArcParam ArCurve = new TArcParam();

                        // The sweep comes from the edge's parameter range. For example, TMin 0 and
                        // TMax π give 180.
                        ArCurve.mRadius2 = Math.Abs(LTCurve.TMax - LTCurve.TMin) * 180 / Math.PI;

                        // Параметры кривой
                        ArCurve.mR = new TVector(AParams[0], AParams[1], AParams[2]);

                        // Направляющий вектор
                        TVector AVectorA = new TVector(AParams[3], AParams[4], AParams[5]);
                        AVectorA.Normalize();

                        // Матрица локального базиса
                        ArCurve.A01 = new TMatrix3(false);
                        // The local basis is built from the normalized axis alone, so the circle
                        // plane becomes the local xy-plane used by the Atan2 calls below.
                        ArCurve.A01 = ArCurve.A01.FillMatrixByZVector(AVectorA);

                        ArCurve.mRadius = AParams[6];


                        // Направление дуги
                        TVector V1 = new TVector(ACurveParam[0], ACurveParam[1], ACurveParam[2]);
                        TVector V2 = new TVector(ACurveParam[3], ACurveParam[4], ACurveParam[5]);


                        TVector VV1 = new TVector(V1);
                        TVector VV2 = new TVector(V2);

                        // A full circle, 360 within 0.001 degrees, keeps the range taken from the
                        // edge parameters, and the angle recomputation is skipped.
                        if (Math.Abs(ArCurve.mRadius2 - 360) > 0.001)
                        {  
                            // The start and end points become unit vectors from the centre,
                            // expressed through A01, so their angles in the local xy-plane can be
                            // measured.
                            V1.Sub(ArCurve.mR);
                            V1.Normalize();

                            V2.Sub(ArCurve.mR);
                            V2.Normalize();

                            V1 = V1.Multiply(ArCurve.A01, true);
                            V2 = V2.Multiply(ArCurve.A01, true);

                            
                            AVectorA = new TVector(1, 0, 0);


                             // When the edge runs with the face's sense, the arc starts at the
                             // start point's angle and runs forward by the sweep.
                             if(AEdge.IEdgeInFaceSense2(aFace))
                             {
                                LTCurve.TMin = Math.Atan2(V1.mY, V1.mX);

                                LTCurve.TMax = Math.Atan2(V2.mY, V2.mX);

                                LTCurve.TMax = LTCurve.TMin + ArCurve.mRadius2 * Math.PI / 180;
                             }
                             else
                             {
                                // Against the face's sense, the arc starts at the end point's
                                // angle and runs backward.
                                LTCurve.TMin = Math.Atan2(V2.mY, V2.mX);

                                LTCurve.TMax = Math.Atan2(V1.mY, V1.mX);

                                LTCurve.TMax = LTCurve.TMin + ArCurve.mRadius2 * Math.PI / 180;

                                // This mirrors TMax about TMin. With an end angle of 1.0 rad and a
                                // 90° sweep, TMax goes from 2.5708 to 1.0 - 1.5708 = -0.5708.
                                LTCurve.TMax = LTCurve.TMin - (LTCurve.TMax - LTCurve.TMin);
                             }

                            

                             ArCurve.TMin = LTCurve.TMin;
                             ArCurve.TMax = LTCurve.TMax;

                          

                            // Определить, а на той ли дуге построены
                            // логические кривые, точнее совпадают ли

                            TVector APoint0 = ArCurve.GetPoint(0);

                            // The sum of the two endpoints computed from the new range is compared
                            // with the sum of the original vertices, so the test does not depend
                            // on which end is which.
                            TVector APoint1 = ArCurve.GetPoint(1);

                            APoint1.Add(APoint0);

                            VV2.Add(VV1);

                            APoint1.Sub(VV2);


                            if (APoint1.Abs() > 0.00001)
                            {
                                // Reached when the summed endpoints differ by more than 0.00001.
                                // The two lines together set TMax = TMin + sweep: for TMin 1.0 and
                                // a 90° sweep, -0.5708 becomes 1.0 - (-1.5708) = 2.5708.
                                LTCurve.TMax = LTCurve.TMin - (ArCurve.mRadius2 * Math.PI / 180);

                                LTCurve.TMax = LTCurve.TMin - (LTCurve.TMax - LTCurve.TMin);

                                ArCurve.TMax = LTCurve.TMax;
                            }
                           
                        }

                        // Mirrors only the range stored in ArCurve about its TMin, leaving
                        // LTCurve's range as set above. For TMin 1.0 and TMax 2.5708, ArCurve.TMax
                        // becomes -0.5708. This line also runs for full circles, where the branch
                        // above assigns neither of ArCurve's bounds.
                        ArCurve.TMax = ArCurve.TMin - (ArCurve.TMax - ArCurve.TMin);
                        LTCurve.mCurveParam = ArCurve;
                    }
                    else if (ACurve.IsBcurve())
                    {
                        if (CheckCancel())
                            return;

                        // BSpline

                        double[] AParams = ACurve.GetBCurveParams(true);

                        LTCurve.mType = TCurveType.ctBcurve;

                        TNurbsParam ArCurve = new TNurbsParam();

                        int APeriodic = 0;

                        // Element 0 is unpacked into mDimension and mDegree, and element 1 into
                        // mNumKnots and the periodic flag, which counts as periodic only when it
                        // equals 1.
                        DoubleIntConv.Unpack(AParams[0], out ArCurve.mDimension, out ArCurve.mDegree);

                        // Ограниченность 
                        DoubleIntConv.Unpack(AParams[1], out ArCurve.mNumKnots, out APeriodic);

                        ArCurve.mPeriodic = APeriodic == 1;


                        // Проверка длины массива
                        Int32 Alength = ArCurve.mNumKnots + ArCurve.mDegree;

                        // An array too short for the counts it declares makes continue skip the
                        // rest of this edge. The face's slot for it keeps 0, and nothing is added
                        // to mEdges.
                        if (AParams.Length < (2 + Alength + ArCurve.mDimension + ArCurve.mNumKnots)) continue;

                        ArCurve.SetDataCount(ArCurve.mNumKnots * 4);

                        // Начинаем распаковывать(читать) массив параметров


                        // Узлы
                        ArCurve.mKnotVector = new double[Alength];

                        // Knots start at offset 2, and the points follow them. For example,
                        // mNumKnots 4 and mDegree 4 put the 8 knots at offsets 2–9 and point K at
                        // 10 + K × mDimension.
                        int ALine = 2;
                        long J = 0;
                        for (int K = 0; K < Alength; K++)
                        {
                            if (CheckCancel())
                                return;

                            ArCurve.mKnotVector[J++] = AParams[K + ALine];
                        }
                        ALine += Alength;

                        // Сами точки кривой Безье
                        ArCurve.mPoints = new TVector[ArCurve.mNumKnots];
                        // Массив весов
                        ArCurve.mWeights = new double[ArCurve.mNumKnots];


                        J = 0;
                        for (int K = 0; K < ArCurve.mNumKnots; K++)
                        {
                            if (CheckCancel())
                                return;

                            ArCurve.mPoints[J] = new TVector(AParams[ALine], AParams[ALine + 1], AParams[ALine + 2]);

                            #region Веса
                            // Dimension 4 carries a weight after each point's x, y, z. Any other
                            // dimension gives every point weight 1.
                            if (ArCurve.mDimension == 4)
                            {
                                // 4D формат - с весом поинтов(можно проигнорить, так как 1)
                                ArCurve.mWeights[J] = AParams[ALine + 3];
                            }
                            else
                            {
                                // 3D формат - без веса поинтов
                                ArCurve.mWeights[J] = 1;
                            }
                            #endregion

                            // Advances by the stored dimension, so 3-value and 4-value points are
                            // both read in step.
                            ALine += ArCurve.mDimension;
                            J++;
                        }

                        LTCurve.mCurveParam = ArCurve;
                    }

                    
                    if (CheckCancel())
                        return;
                }
               

                if (CheckCancel())
                    return;
                // Reached for every edge except those skipped above, including edges without a
                // curve, whose null LTCurve goes through the same lookup.
                UMFace.mEdges[I] = IndexOfEdge(LTCurve);
            }

        }

        // Отбросить спаренные точки
        private int SelectPoints(float[] aPointsList, out float[] aVPoints, out int[] aIVPoints)
        {
            // Merges coincident points of a flat x, y, z array. aVPoints receives the distinct
            // points packed from the start, and aIVPoints maps each input point to the 1-based
            // number of its distinct point.
            aIVPoints = new int[aPointsList.Length / 3];

            aVPoints = new float[aPointsList.Length];

            // An empty input throws here. GetGeometryPoints catches that and reports the face as
            // failed.
            aVPoints[0] = aPointsList[0];
            aVPoints[1] = aPointsList[1];
            aVPoints[2] = aPointsList[2];

            aIVPoints[0] = 1;

            int Count = 0;

            for (int I = 0; I < aIVPoints.Length; I++)
            {
                // Point 0 is always processed even though it is preassigned. Later points are
                // processed only if no earlier point claimed them.
                if (aIVPoints[I] == 0 || I <= 0)
                {
                    for (int J = I + 1; J < aIVPoints.Length; J++)
                    {
                        // Points count as coincident when the sum of their absolute coordinate
                        // differences is below 0.000001. Every later point is compared, so the
                        // work grows with the square of the point count.
                        if (Math.Abs(aPointsList[(I) * 3] - aPointsList[(J) * 3]) +
                            Math.Abs(aPointsList[(I) * 3 + 1] - aPointsList[(J) * 3 + 1]) +
                            Math.Abs(aPointsList[(I) * 3 + 2] - aPointsList[(J) * 3 + 2]) < 0.000001)
                        {
                            aIVPoints[J] = (Count + 1);
                        }
                    }

                    aVPoints[Count * 3] = aPointsList[I * 3];
                    aVPoints[Count * 3 + 1] = aPointsList[I * 3 + 1];
                    aVPoints[Count * 3 + 2] = aPointsList[I * 3 + 2];
                    aIVPoints[I] = (Count + 1);
                    Count++;
                }
            }
            // For input points A, B, A', where A' lies within the tolerance of A, the map becomes
            // [1, 2, 1] and the return value is 6 floats, for 2 distinct points.
            return Count * 3;
        }


        public Boolean GetGeometryPoints(Face2 aFace, ref List<TVector> aVertexList, ref List<TFacet> aFacetList, ref int aVertexCount)
        {
            // Appends one face's mesh to the body's lists. On success, aVertexCount grows by the
            // distinct vertices added, so facets of later faces are offset past them.
            if (CheckCancel())
                return false;

            if (aVertexList == null)
                aVertexList = new List<TVector>();

            if (aFacetList == null)
                aFacetList = new List<TFacet>();

            float[] APoints;

            // Количество треугольников
            int ACount;

            float[] AVPoints = null;

            int[] AIVPoints = null;

            int APointCount;

            try
            {
                // Триангулировать поверхность
                APoints = (float[])aFace.GetTessTriangles(true);

                // Each triangle takes 9 floats, three points of x, y, z, and SelectPoints treats
                // the array as consecutive points.
                ACount = APoints.Length;

                //Отбросить совпадов точек
                APointCount = SelectPoints(APoints, out AVPoints, out AIVPoints);
                
                if (CheckCancel())
                    return false;

                //  Сформировать список вершин
                int I = 0;
                // C# evaluates arguments left to right, so the three I++ reads give x, y and z in
                // order.
                while (I < APointCount)
                {
                    if (CheckCancel())
                        return false;

                    aVertexList.Add(new TVector(AVPoints[I++], AVPoints[I++], AVPoints[I++]));
                }

                // The loop runs once per triangle. For two triangles, (18 + 1) / 3 / 3 = 2 with
                // integer division.
                for (int J = 0; J < ((ACount + 1) / 3) / 3; J++)
                {
                    if (CheckCancel())
                        return false;

                    // Vertex numbers are 1-based from SelectPoints and shifted by the vertices of
                    // earlier faces. If the first face added 4 vertices, this face's vertex 1
                    // becomes 5.
                    aFacetList.Add(new TFacet(AIVPoints[J * 3] + aVertexCount, AIVPoints[J * 3 + 1] + aVertexCount, AIVPoints[J * 3 + 2] + aVertexCount));
                }
                aVertexCount += (APointCount / 3);
                return true;
            }
            catch
            {
                // Any exception, such as a null or empty triangle array, makes the face count as
                // failed without stopping the body.
                return false;
            }
        }

        // Сформировать картинку детали
        public void GetBodyImage(Body2 aBody, IComponent2 ChComp, TMatrix3 A01,TVector r, ref List<TVector> aVertexList, ref List<TFacet> aFacetList, string aBodyName)
        {
            // mEdges and mFaces are reset per body, so curve indices and vertex numbers restart at
            // every body. The ChComp, A01 and r parameters are not used here.
            object[] AFaces = (object[])aBody.GetFaces();

            Face2 AFace = null;


            // Количество точек на данный момент
            int AVertexCount = 0;

            // Логические кривые
            mEdges = new List<T3DCurve>();

            // Грани
            mFaces = new List<TFace>();

            for (int I = AFaces.GetLowerBound(0); I <= AFaces.GetUpperBound(0); I++)
            {
                if (CheckCancel())
                    return;

                // Новая грань
                UMFace = new TFace();

                // mTriStartIndex is the 1-based number of the first triangle this face will add,
                // and it is 1 while the list is still null. With 10 facets before a 6-triangle
                // face, the face spans 11 to 16.
                AFace = (Face2)AFaces[I];

                // Индекс первого треугольника
                UMFace.mTriStartIndex = (aFacetList != null) ? aFacetList.Count + 1 : 1;

                // Пытаемся сформировать
                if (GetGeometryPoints(AFace, ref aVertexList, ref aFacetList, ref AVertexCount))
                {
                    ScanFace(AFace);

                    // Сохранить грань
                    mFaces.Add(UMFace);
                    // Set after ScanFace, as the 1-based number of this face's last triangle.
                    UMFace.mTriEndIndex = aFacetList.Count;
                }
                else
                {
                    // One entry is added per failed face, so a body with several failures is
                    // listed several times, and the body is still written with the faces that
                    // worked.
                    mErrorPartList.Add(aBodyName);
                }
            }
        }


        // Сохранить деталь
        public void SaveSingleBody(Body2 aBody, IComponent2 ChComp, TMatrix3 A01, TVector r, String aFileName, String aName, String aPosition, String aColor, double aDensity = 7800, bool aMultiBody = false)
        {
            // Деталь
            if (aBody != null)
            {
                // Для сборки
                AddStr("with part;");
                // Writes the position string exactly as the caller passes it, with no transform
                // applied to it here.
                AddStr("  position=" + aPosition + ";");

                // Инерционные свойства детали
                GlobalTools.globalCurrentPartName = aName;
#pragma warning disable 612
                // Warning 612 about the obsolete member is suppressed for this call. The density
                // drives the computed mass. A null result is replaced with 12 zeros, so the
                // inertia line is still written.
                double[] AValue = (double[])aBody.GetMassProperties(aDensity);
#pragma warning restore 612
                if (AValue == null)
                    AValue = new double[12]; 

                // Инерц.свойства в системе координат, связанной с деталью
                if (AValue != null)
                {
                    TVector LocalInertCenter = new TVector(AValue[0], AValue[1], AValue[2]);

                    if (ChComp != null)
                    {
                        // With a component, the centre of mass is mapped through A01 and offset by
                        // r. Without one, it is written as returned.
                        TVector LLocalInertCenter = LocalInertCenter.Multiply(A01, false);
                        LocalInertCenter.Add(r, LLocalInertCenter);
                    }

                    AValue[0] = LocalInertCenter[0];
                    AValue[1] = LocalInertCenter[1];
                    AValue[2] = LocalInertCenter[2];

                    TMatrix3 ALocalMatr = new TMatrix3(false);


                    // Builds a symmetric tensor from the diagonal terms at 6–8 and the
                    // off-diagonal terms at 9–11.
                    ALocalMatr[0, 0] = AValue[6];
                    ALocalMatr[1, 1] = AValue[7];
                    ALocalMatr[2, 2] = AValue[8];

                    ALocalMatr[0, 1] = AValue[9];
                    ALocalMatr[0, 2] = AValue[10];
                    ALocalMatr[1, 2] = AValue[11];

                    ALocalMatr[1, 0] = ALocalMatr[0, 1];
                    ALocalMatr[2, 0] = ALocalMatr[0, 2];
                    ALocalMatr[2, 1] = ALocalMatr[1, 2];


                    // The tensor is combined with A01 and its transpose, and this runs whether or
                    // not a component is given.
                    ALocalMatr = ALocalMatr.Multiply(A01.Multiply(ALocalMatr), A01.Transpose());

                    AValue[6] = ALocalMatr[0, 0];
                    AValue[7] = ALocalMatr[1, 1];
                    AValue[8] = ALocalMatr[2, 2];

                    AValue[9] = ALocalMatr[0, 1];
                    AValue[10] = ALocalMatr[0, 2];
                    AValue[11] = ALocalMatr[1, 2];


                    // Writes the centre of mass, the mass from element 5 and the six tensor terms.
                    // Elements 3 and 4 are not written.
                    AddStr("  inertia=" + GlobalTools.DoubleToString(AValue[0]) +
                       "," + GlobalTools.DoubleToString(AValue[1]) + "," + GlobalTools.DoubleToString(AValue[2]) +
                       "," + GlobalTools.DoubleToString(AValue[5]) + "," + GlobalTools.DoubleToString(AValue[6]) +
                       "," + GlobalTools.DoubleToString(AValue[7]) + "," + GlobalTools.DoubleToString(AValue[8]) +
                       "," + GlobalTools.DoubleToString(AValue[9]) + "," + GlobalTools.DoubleToString(AValue[10]) +
                       "," + GlobalTools.DoubleToString(AValue[11]) + ";");
                }

                
                AddStr("  name=" + aName + ";");
                // Bodies of a multi-body part get an empty file name, since they share one source
                // file.
                AddStr("  filename=\"" + (aMultiBody ? "" : aFileName) + "\";");

                String fixStr = "true";
                if (ChComp != null)
                {
                    // A body without a component is written as fixed. Otherwise the component's
                    // own fixed state is used.
                    fixStr = (ChComp.IsFixed() ? "true" : "false");
                }
                AddStr("  fixed=" + fixStr + ";");

                

                AddStr("  material=" + aColor + ";");

                // Геометрию будем описывать с помощью видеографики

                // Трехмерные данные для отрисовки детали - треугольники
                // +Грани в привязке к треуг-кам
                List<TVector> AVertexList = null;

                List<TFacet> AFacetList = null;

                // The lists are passed in as null, and GetGeometryPoints creates them on the first
                // face.
                GetBodyImage(aBody, ChComp, A01, r, ref AVertexList, ref AFacetList, aName);


                // Vertices, facets, curves and faces are written in that order. A cancel anywhere
                // returns and leaves the block incomplete.
                AddStr("  Vertices={");
                foreach (var v in AVertexList)
                {
                    if (CheckCancel())
                        return;
                    AddStr(v.ToString());
                }
                AddStr("  };");

                AddStr("  Faces={");
                foreach (var v in AFacetList )
                {
                    if (CheckCancel())
                        return;
                    
                    AddStr(v.ToString());
                }
                AddStr("  };");

                // Логические кривые
                foreach (var v in mEdges)
                {
                    // Each curve is written once, in the order IndexOfEdge stored it, so face
                    // entries can refer to it by position.
                    if (CheckCancel())
                        return;

                    AddStr(v.ToString());
                }
                foreach (var v in mFaces)
                {
                    if (CheckCancel())
                        return;
                    AddStr(v.ToString());
                }
             

                // Вывод в браузер
                if (mDocumentIsAssembly)
                {
                    // Progress is reported only for assemblies, once per body. With 4 counted
                    // bodies, the reports are 0, 25, 50 and 75.
                    GlobalTools.globalBackgroundWorker.ReportProgress((mPartIndex++ * 100) / mPartCount);
                }
            }

            
            

            

        }

        /// <summary>
        /// Для  детали aComp  получить
        /// матрицу локального базиса
        /// и координаты начала этого базиса
        /// Позиция детали в сборке - строка в десятом формате
        /// </summary>
        /// <param name="aComp"></param>
        /// <param name="aA01"></param>
        /// <param name="aR"></param>
        public String GetPosition(Component2 aComp, out TMatrix3 aA01, out TVector aR)
        {
            // Returns the position text and, through the out parameters, the rotation matrix and
            // origin used to map the centre of mass in SaveSingleBody.
            String Result = String.Empty;

            // L = (a11, a21, a31, a12, a22, a32, a13, a23, a33, X, Y, Z)
            double[] AArrT = (double[])aComp.GetXform();

            aA01 = new TMatrix3(false);
            aR = new TVector();

            // Only the first 12 elements are read. A shorter array leaves aA01 as a new
            // TMatrix3(false) and aR as a new vector, and returns the fixed text below.
            if (AArrT.Length > 11)
            {

                // Матрица локального базиса
                aA01[0, 0] = AArrT[0];
                // Elements 0–2 fill the first column, matching the layout in the comment above.
                aA01[1, 0] = AArrT[1];
                aA01[2, 0] = AArrT[2];

                aA01[0, 1] = AArrT[3];
                aA01[1, 1] = AArrT[4];
                aA01[2, 1] = AArrT[5];

                aA01[0, 2] = AArrT[6];
                aA01[1, 2] = AArrT[7];
                aA01[2, 2] = AArrT[8];

                // A near-zero matrix is replaced by TMatrix3(true), the same kind of matrix used
                // for bodies saved without a component.
                if(aA01.Norm() < 0.00001)
                {
                    aA01 = new TMatrix3(true);
                }



                // Вектор начала локального базиса
                aR.mX = AArrT[9];
                aR.mY = AArrT[10];
                aR.mZ = AArrT[11];

               
                // Writes the translation first and then the nine matrix elements in array order,
                // joined with commas and no spaces.
                Result = GlobalTools.DoubleToString(AArrT[9]) + "," + GlobalTools.DoubleToString(AArrT[10]) +
                         "," + GlobalTools.DoubleToString(AArrT[11]) + "," + GlobalTools.DoubleToString(AArrT[0]) +
                         "," + GlobalTools.DoubleToString(AArrT[1]) + "," + GlobalTools.DoubleToString(AArrT[2]) + "," +
                         GlobalTools.DoubleToString(AArrT[3]) + "," + GlobalTools.DoubleToString(AArrT[4]) + "," +
                         GlobalTools.DoubleToString(AArrT[5]) + "," + GlobalTools.DoubleToString(AArrT[6]) + "," +
                         GlobalTools.DoubleToString(AArrT[7]) + "," + GlobalTools.DoubleToString(AArrT[8]);
            }
            else
            {
                Result = "0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1";
            }

            return Result;
        }

        /// <summary>
        /// Сохранить структуру сборки
        /// </summary>
        /// <param name="swComp"></param>
        public void SaveAssemblyComponents(Component2 swComp)
        {
            // Дети подсборки
            foreach (Component2 ChComp in (object[])swComp.GetChildren())
            {
                // Writes the tree depth first. For a root with subassembly A containing part p1,
                // the output is "with assembly; name=A;", p1's part block, then one "with
                // assemblyend;" for A and one for the root.
                if (CheckCancel())
                    return;

                // Если у детей нет детей, то это элементарная деталь
                // начинаем спускаться вниз по дереву
                if (ChComp.IGetChildrenCount() > 0)
                {
                    // Component names have "/" replaced by "." in every name written.
                    AddStr("   with assembly; name=" + ChComp.Name2.Replace("/", ".") + ";");
                }
                else
                {
                    // Сохранение элементарной детали, рисуем ее

                    // Позиция детали в сборке
                    TMatrix3 A01 = null;
                    TVector r = null;
                    // Position is taken before the document is opened, so it is available for both
                    // the single-body and multi-body paths.
                    String APosition = GetPosition(ChComp, out A01, out r);

                    try
                    {
                        //Получить документ элементарной детали
                        ModelDoc2 ChPartDoc = (ModelDoc2)ChComp.GetModelDoc2();

                        if (ChPartDoc != null)
                        {
                            // Название элементарной детали в сборке
                            String AFeatureName = ChComp.Name2;

                            // Активная конфигурация
                            Configuration swConfig = (Configuration)ChPartDoc.GetActiveConfiguration();

                            // Метериал элементарной детали
                            double[] AColorValue = (double[])ChComp.GetModelMaterialPropertyValues(swConfig.Name);
                            // Material colour comes from the active configuration of the
                            // component's own document.
                            string sColor = GetColor(AColorValue);

                            // Тела детали
                            object[] AObjs = ChComp.GetBodies2((int)swBodyType_e.swAllBodies);

                            double ADensity = 7800;

                            // Удельная цена детали
                            double[] ADensityArr = (double[])ChPartDoc.GetMassProperties();
                            if (ADensityArr != null)
                            {
                                // Density is mass over volume as in GetDensity. The default 7800
                                // is kept when no mass array is returned.
                                ADensity = ADensityArr[5] / ADensityArr[3];
                            }



                            // With several bodies, each is written with no component, a fresh
                            // TMatrix3(true) and a zero origin, under the component's position
                            // text. Its name gets the suffix ".Body" followed by its index.
                            if (AObjs.Length > 1)
                            {

                                TMatrix3 LA01 = new TMatrix3(true);
                                TVector Lr = new TVector();
                                for (int I = 0; I < AObjs.Length; I++)
                                {
                                    if (CheckCancel())
                                        return;

                                    Body2 ABody = (Body2)AObjs[I];

                                    SaveSingleBody(ABody,null,LA01, Lr, ChComp.GetPathName(), ChComp.Name2.Replace("/", ".") + ".Body" + I.ToString(), APosition, sColor, ADensity, true);
                                }
                            }
                            else
                            {
                                // This assumes that a leaf component has at least one body. An
                                // empty array throws here, and the catch below lists the component
                                // among the models that can't be saved.
                                Body2 ABody = (Body2)AObjs[0];

                                if (ABody != null)
                                {
                                    // A single body keeps the component's own matrix and origin,
                                    // so its centre of mass is placed in assembly coordinates.
                                    SaveSingleBody(ABody, ChComp, A01, r, ChComp.GetPathName(), ChComp.Name2.Replace("/", "."), APosition, sColor, ADensity);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception on this leaf adds its name to the failure list, and the
                        // walk continues with the recursion below.
                        mErrorPartList.Add(ChComp.Name2.Replace("/", "."));
                    }



                }
                // Разобрать всех детей
                SaveAssemblyComponents(ChComp);
            }

            // Закрывающий заголовок
            if (swComp.IGetChildrenCount() > 0)
            {
                // The closing line is written once per component with children, after all its
                // descendants. A cancel inside the loop returns before it is written.
                AddStr("  with assemblyend;");
            }
        }

        /// <summary>
        /// Конвертер
        /// </summary>
        public void ConverterWork(object sender, DoWorkEventArgs e)
        {
            // Аргумент
            mWorkEvent = e;

            // Корневая деталь
            Component2 swRootComp = null;


            // Заголовок выгружаемой сборки

            AddStr("$ Universal Mechanism CAD format file");
            // Runs as the worker's DoWork handler, off the UI thread, after mWorkEvent has been
            // stored for CheckCancel. These header lines start every file, whatever the document
            // type.
            AddStr("$ Generated from SolidWorks 3D document \"" + mActiveDocument.GetTitle() + "\"");

            AddStr("$");
            AddStr("with main;");

            AddStr("  scinertia=global;");

            AddStr("  image_minset=true;");

            AddStr("  scvertices=local;");


            // Для сборки
            if (mDocumentIsAssembly)
            {
                // If there is no active configuration, the assembly file holds only the header and
                // "with end;".
                Configuration AConfig = (Configuration)mActiveDocument.GetActiveConfiguration();

                if (AConfig != null)
                {
                    swRootComp = AConfig.IGetRootComponent2();
                    mPartCount = 0;
                    mPartIndex = 0;
                    // The counters are reset and filled before any body is saved, because
                    // SaveSingleBody divides by mPartCount.
                    GetPartCount(swRootComp, ref mPartCount);

                    SaveAssemblyComponents(swRootComp);
                }
            }
            else
            {
                PartDoc ADocumentPart = (PartDoc)mActiveDocument;

                // Only part documents get this line. An assembly's type is implied by its tree
                // lines.
                AddStr("  documenttype=part;");

                // Тела детали
                object[] AObjs = (object[])ADocumentPart.GetBodies((int)swBodyType_e.swAllBodies);

                // Удельная цена детали
                double ADensity = GetDensity(mActiveDocument.Extension);

                // Цвет элементарной детали
                String sColor = GetColor(ADocumentPart.MaterialPropertyValues);

                // Multi-body parts are written body by body, with no component, the fixed position
                // text and the name suffix ".Body" followed by the index.
                if (AObjs.Length > 1)
                {
                    TMatrix3 LA01 = new TMatrix3(true);
                    TVector Lr = new TVector();
                    for (int I = 0; I < AObjs.Length; I++)
                    {
                      
                        if (CheckCancel())
                            return;

                        Body2 ABody = (Body2)AObjs[I];

                        SaveSingleBody(ABody, null,LA01, Lr,mActiveDocument.GetPathName(), mActiveDocument.GetTitle() + ".Body" + I.ToString(), "0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1", sColor, ADensity, true);
                    }
                }
                else
                {
                    // Сохранить элементарную деталь
                    Body2 swBody = (Body2)ADocumentPart.IBodyObject2();

                    // Наименование активной конфигурации детали
                    Configuration swConfig = (Configuration)mActiveDocument.GetActiveConfiguration();

                    if (swConfig != null)
                    {
                        // A single-body part uses its configuration's root component, when there
                        // is one, for the centre-of-mass mapping and the fixed flag.
                        swRootComp = swConfig.IGetRootComponent2();
                    }
                    else
                    {
                        swRootComp = null;
                    }

                    if (swBody != null)
                    {
                        TMatrix3 LA01 = new TMatrix3(true);
                        TVector Lr = new TVector();
                        // The body is saved only when IBodyObject2 returns one, so a part without
                        // a body gets just the header and the closing line.
                        SaveSingleBody(swBody, swRootComp,LA01, Lr,mActiveDocument.GetPathName(), mActiveDocument.GetTitle(), "0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1", sColor, ADensity);
                    }
                }
            }

            // A cancelled conversion leaves the file cut off, without its closing header.
            if (CheckCancel())
                return;

            // Заключительный заголовок
            AddStr("with end;");

            // Закрытие потока вывода
            if (mFileWriter.BaseStream != null)
            {
                // After a complete run the writer is closed here, which makes RunConvert skip its
                // own close. The completion handlers then receive 707 as the result, while a
                // cancelled run returns earlier without setting it.
                mFileWriter.Close();
            }

            // Все хорошо, можно уведомить главный поток об этом
            e.Result = 707;

        }

    }
}
