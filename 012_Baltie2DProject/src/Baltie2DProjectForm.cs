/*
 * Animates two Baltie figures on a form. The animation entry gives every Baltie in the area the
 * same start field, column 0 in the last row, facing east. It then runs the main sequence: show
 * both figures, set their speed, walk each along a fixed route, then conjure an item at a
 * randomized spot. Outside a debugger, thread aborts are swallowed and other errors go to a
 * dialog. Animation threads are joined before the application exits.
 */
using MELMEREN.Baltie2D;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Baltie2DProject
{
    public class Baltie2DProjectForm : Baltie2DForm
    {
        protected static readonly Random RandomGenerator = new Random();

        private Baltie2D baltie0;
        private Baltie2D baltie1;

        public Baltie2DProjectForm() => InitializeInstance();

        [DebuggerHidden]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run(new Baltie2DProjectForm());
        }

        #region Animation
        [DebuggerHidden]
        protected override void Animation(MELMEREN.XUtility.IXThread thisThread)
        {
            // The second Baltie is added here, before the loop, so the loop gives it the shared
            // start position and direction too.
            InitializeBalties();
            foreach (Baltie2D baltie in BaltieArea.Balties)
            {
                baltie.SetPosition(0, BaltieArea.FieldCountY - 1);
                baltie.Direction = Baltie2DDirection.East;
            }
            // With a debugger attached, errors propagate unhandled instead of being caught below.
            if (Debugger.IsAttached)
                MainAnimationThread();
            else
                try
                {
                    MainAnimationThread();
                }
                catch (ThreadAbortException) { }
                catch (MELMEREN.XUtility.XThreadAbortException) { }
                catch (Exception e)
                {
                    new MELMEREN.XRtlExceptionDialog().ShowDialog(e);
                }
            // Waits for the animation threads before exiting, whether the sequence finished or
            // failed.
            MELMEREN.XSpace.XSpace.JoinAnimationThreads();
            Application.Exit();
        }
        #endregion

        [DebuggerHidden]
        private void InitializeInstance()
        {
            PrepareBaltieSprite();
            this.Text = "Uloha2_koulovacka - MELMEREN Baltie 4 C#";
        }

        [DebuggerHidden]
        private void InitializeBalties()
        {
            baltie0 = Baltie;
            baltie1 = new Baltie2D(Color.FromArgb(255, 36, 0));
            BaltieArea.Add(baltie1); 
        }

        private void MainAnimationThread()
        {
            baltie0.Show();
            baltie1.Show();
            baltie0.Speed = 9.0;
            baltie1.Speed = 9.0;
            Fialovy_Baltik();
            Cerveny_Baltik();
            Snehova_koule();
            Panel.WaitForKey();
        }
        private void Fialovy_Baltik()
        {
            // Route: 12 steps, left turn, 4 steps, left turn.
            for(int i = 0, temp = 12; i < temp; i++)
                baltie0.Go();
            baltie0.TurnLeft();
            for (int i = 0, temp = 4; i < temp; i++)
                baltie0.Go();
            baltie0.TurnLeft();
        }
        private void Cerveny_Baltik()
        {
            // Route: 2 steps, left turn, 4 steps, right turn.
            for (int i = 0, temp = 2; i < temp; i++)
                baltie1.Go();
            baltie1.TurnLeft();
            for (int i = 0, temp = 4; i < temp; i++)
                baltie1.Go();
            baltie1.TurnRight();
        }
        private void Snehova_koule()
        {
            // Next(12, 12) always returns 12 because equal bounds yield the lower bound; Next(3,
            // 6) returns 3, 4 or 5.
            baltie0.Conjure(6015, RandomGenerator.Next(12, 12), RandomGenerator.Next(3, 6));
        }
    }
}
