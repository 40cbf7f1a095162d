using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SWToUMAddIn.Tests
{
    public class ConverterTests
    {
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

        private static string Sample(string aName)
        {
            return Path.Combine(Stubs, "samples", aName);
        }

        /// <summary>
        /// Converts a sample as the add-in does, on a thread with the host's kind of
        /// synchronization context, and gives the file with plain line ends.
        /// </summary>
        private static string Convert(string aSample, SynchronizationContext aContext = null)
        {
            string AFileName = Path.GetTempFileName();
            IModelDoc2 ADocument = ModelDoc2.Open(Sample(aSample));
            Converter AConverter = new Converter(AFileName, ref ADocument);
            SynchronizationContext.SetSynchronizationContext(aContext ?? new WindowsFormsSynchronizationContext());
            AConverter.RunConvert();
            return File.ReadAllText(AFileName).Replace("\r\n", "\n");
        }

        /// <summary>
        /// The lines that place the parts and name them.
        /// </summary>
        private static string Outline(string aText)
        {
            return string.Join("\n", aText.Split('\n').Where(ALine => Regex.IsMatch(ALine, @"^ *(with (part|assembly|end)|position|inertia|name|filename|fixed)")));
        }

        [Fact]
        public void SavesSinglePart()
        {
            string AText = Convert("Tetra.SLDPRT");

            Assert.True(GlobalTools.globalSaveFileDone);
            Assert.Equal(@"$ Universal Mechanism CAD format file
$ Generated from SolidWorks 3D document ""Tetra""
$
with main;
  scinertia=global;
  image_minset=true;
  scvertices=local;
  documenttype=part;
with part;
  position=0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1;
  inertia=0.0625,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,-0.015869140625,-0.015869140625,-0.015869140625;
  name=Tetra;
  filename=""" + Sample("Tetra.SLDPRT") + @""";
  fixed=true;
  material=3355596,0,0,0,100,1;
  Vertices={
  0,0,0;
  0,0.25,0;
  0.25,0,0;
  0,0,0;
  0.25,0,0;
  0,0,0.25;
  0,0,0;
  0,0,0.25;
  0,0.25,0;
  0.25,0,0;
  0,0.25,0;
  0,0,0.25;
  };
  Faces={
  1,2,3;
  4,5,6;
  7,8,9;
  10,11,12;
  };

with curve; type=line;
  tmin=0;
  tmax=0.25;
  param=0,0,0,0.25,0,0;

with curve; type=line;
  tmin=0;
  tmax=0.353553390593274;
  param=0.25,0,0,0,0.25,0;

with curve; type=line;
  tmin=0;
  tmax=0.25;
  param=0,0.25,0,0,0,0;

with curve; type=line;
  tmin=0;
  tmax=0.353553390593274;
  param=0.25,0,0,0,0,0.25;

with curve; type=line;
  tmin=0;
  tmax=0.25;
  param=0,0,0.25,0,0,0;

with curve; type=line;
  tmin=0;
  tmax=0.353553390593274;
  param=0,0.25,0,0,0,0.25;

with face; type=;
  startindex=1;
  endindex=1;
  edges=0,1,2;

with face; type=;
  startindex=2;
  endindex=2;
  edges=0,3,4;

with face; type=;
  startindex=3;
  endindex=3;
  edges=4,5,2;

with face; type=;
  startindex=4;
  endindex=4;
  edges=1,5,3;
with end;
", AText);
        }

        [Fact]
        public void SavesEachBodyOfMultiBodyPart()
        {
            Assert.Equal(@"with part;
  position=0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1;
  inertia=0.0625,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,-0.015869140625,-0.015869140625,-0.015869140625;
  name=TwoTetra.Body0;
  filename="""";
  fixed=true;
with part;
  position=0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1;
  inertia=0.5625,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,-0.015869140625,-0.015869140625,-0.015869140625;
  name=TwoTetra.Body1;
  filename="""";
  fixed=true;
with end;", Outline(Convert("TwoTetra.SLDPRT")));
        }

        [Fact]
        public void SavesAssemblyTree()
        {
            string ATetra = "  filename=\"" + Sample("Tetra.SLDPRT") + "\";";
            Assert.Equal(@"with part;
  position=0,0,0,1,0,0,0,1,0,0,0,1;
  inertia=0.0625,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,-0.015869140625,-0.015869140625,-0.015869140625;
  name=Base-1;
" + ATetra + @"
  fixed=true;
   with assembly; name=Arm-1;
with part;
  position=1,0,0,0,1,0,-1,0,0,0,0,1;
  inertia=0.9375,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,0.015869140625,0.015869140625,-0.015869140625;
  name=Arm-1.Tetra-1;
" + ATetra + @"
  fixed=false;
  with assemblyend;
with part;
  position=0,2,0,1,0,0,0,1,0,0,0,1;
  inertia=0.0625,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,-0.015869140625,-0.015869140625,-0.015869140625;
  name=Twin-1.Body0;
  filename="""";
  fixed=true;
with part;
  position=0,2,0,1,0,0,0,1,0,0,0,1;
  inertia=0.5625,0.0625,0.0625,20.3125,0.09521484375,0.09521484375,0.09521484375,-0.015869140625,-0.015869140625,-0.015869140625;
  name=Twin-1.Body1;
  filename="""";
  fixed=true;
  with assemblyend;
with end;", Outline(Convert("Robot.SLDASM")));
        }

        [Fact]
        public void WritesEveryCurveKind()
        {
            string AText = Convert("Curves.SLDPRT");

            // The arc runs from (0.1,0,0) to (0,0.1,0) about z; its own frame turns x and y
            // round, so the face in its sense goes from pi to 3pi/2, the reversed face from
            // -pi/2 back to -pi, and the two are written apart. The full circle keeps the edge's
            // parameters.
            Assert.EndsWith(@"
with curve; type=arc;
  tmin=3.14159265358979;
  tmax=4.71238898038469;
  param=0,0,0,-1,0,0,0,-1,0,0,0,1,0.1,90;

with curve; type=line;
  tmin=0;
  tmax=0.14142135623731;
  param=0,0.1,0,0.1,0,0;

with curve; type=arc;
  tmin=-1.5707963267949;
  tmax=-3.14159265358979;
  param=0,0,0,-1,0,0,0,-1,0,0,0,1,0.1,90;

with curve; type=bcurve;
  tmin=0;
  tmax=1;
  param=0.1,0,0.2,1,0.1,0.1,0.2,0.7071067811865,0,0.1,0.2,1;
   sldworkstype=true;degree=3;  knots=0,0,0,1,1,1;

with curve; type=arc;
  tmin=0;
  tmax=6.28318530717959;
  param=0,0,0.05,-1,0,0,0,-1,0,0,0,1,0.05,360;

with curve; type=ellipse;
  tmin=0;
  tmax=6.28318530717959;
  param=0,0,0.1,1,0,0,0,1,0,0,0,1,0.2,0.1;

with face; type=;
  startindex=1;
  endindex=1;
  edges=0,1;

with face; type=;
  startindex=2;
  endindex=2;
  edges=2,3;

with face; type=;
  startindex=3;
  endindex=3;
  edges=4;

with face; type=;
  startindex=4;
  endindex=4;
  edges=5;
with end;
", AText);
        }

        /// <summary>
        /// Asks the worker to cancel as it reports its first progress, as the confirmation does,
        /// before the worker goes on.
        /// </summary>
        private class CancelAtProgress : SynchronizationContext
        {
            private SynchronizationContext mForms = new WindowsFormsSynchronizationContext();

            public override void Post(SendOrPostCallback d, object state)
            {
                if (state is ProgressChangedEventArgs)
                {
                    GlobalTools.globalBackgroundWorker.CancelAsync();
                }
                mForms.Post(d, state);
            }
        }

        [Fact]
        public void CancelStopsAssembly()
        {
            string AText = Convert("Robot.SLDASM", new CancelAtProgress());

            Assert.False(GlobalTools.globalSaveFileDone);
            Assert.Contains("name=Base-1;", AText);
            Assert.DoesNotContain("Arm-1", AText);
            Assert.DoesNotContain("with end;", AText);
        }

        [Fact]
        public void ListsBodiesThatCantBeTessellated()
        {
            string AText = null;
            Assert.Equal(1, CloseForms("Can't save models", () => AText = Convert("Gap.SLDPRT")));

            Assert.True(GlobalTools.globalSaveFileDone);
            Assert.Equal(3, Regex.Matches(AText, "with face;").Count);
            Assert.EndsWith("  edges=4,5,2;\nwith end;\n", AText);
        }

        [Fact]
        public void ReportsFileThatCantBeOpened()
        {
            // A finished conversion leaves its worker and its success behind.
            Convert("Tetra.SLDPRT");
            IModelDoc2 ADocument = ModelDoc2.Open(Sample("Tetra.SLDPRT"));
            string AFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Tetra.txt");

            Assert.Equal(1, CloseForms("UM Converter", () => new Converter(AFileName, ref ADocument).RunConvert()));
            Assert.False(GlobalTools.globalSaveFileDone);
        }

        /// <summary>
        /// Runs aAction while closing each form titled aTitle that it shows, such as a message
        /// box, and gives how many there were.
        /// </summary>
        public static int CloseForms(string aTitle, Action aAction)
        {
            int ACount = 0;
            System.Windows.Forms.Timer ATimer = new System.Windows.Forms.Timer();
            ATimer.Interval = 100;
            ATimer.Tick += (sender, e) =>
            {
                foreach (Form AForm in Application.OpenForms.Cast<Form>().Where(AForm => AForm.Text == aTitle).ToList())
                {
                    ACount++;
                    AForm.Close();
                }
            };
            ATimer.Start();
            aAction();
            ATimer.Stop();
            return ACount;
        }
    }
}
