/*
 * Runs a Baltie scene in a Windows Forms window. Main starts the form, and the Animation override
 * builds five extra colored Balties next to the form's own one, resets every Baltie in the space,
 * and then hands control to MainAnimationThread. That method shows all six Balties, sets their
 * speed and starts one animation thread per Baltie. Each thread runs a fixed routine that places
 * its Baltie, conjures items along rows and then hides it. The calling thread blocks until a key
 * is pressed; Animation then joins the animation threads and exits the application.
 */
using System;
using System.Diagnostics;
using System.Threading;
using MELMEREN;
using MELMEREN.XUtility;
using MELMEREN.XSpace;
using MELMEREN.Baltie;
using System.Windows.Forms;
using System.Drawing;

namespace BaltieProject
{
    public class BaltieProjectForm : BaltieForm
    {
        /// <summary>
        /// Filled by InitializeBalties and read by the routine threads. Every field is assigned
        /// before any thread starts, and each routine touches only its own field.
        /// </summary>
        private Baltie baltie0;
        private Baltie baltie1;
        private Baltie baltie2;
        private Baltie baltie3;
        private Baltie baltie6;
        private Baltie baltie8;

        public BaltieProjectForm()
        {
            // Prepares the sprite and the title only. The extra Balties are created later, when
            // Animation runs.
            this.InitializeInstance();
        }

        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this method and into the other
        /// methods marked the same way.
        /// </summary>
        [DebuggerHidden]
        public static void Main()
        {
            // Visual styles have to be enabled before the first form is created, so this call
            // comes before the form is constructed.
            Application.EnableVisualStyles();
            Application.DoEvents();
            // Run blocks until the application exits, which Animation requests through
            // Application.Exit once the animation ends.
            Application.Run(new BaltieProjectForm());
        }

        [DebuggerHidden]
        protected override void Animation(IXThread thisThread)
        {
            // This must run before the reset loop, so that the newly added Balties are among the
            // ones reset.
            this.InitializeBalties();

            // Moves every Baltie in the space to the origin and sets its direction to 0. The
            // routines later call SetPosition again, but they turn relative to this direction, so
            // their first TurnLeft or TurnRight depends on this reset.
            foreach (Baltie b in this.BaltieSpace.Balties)
            {
                b.SetPosition(0, 0, 0);
                b.Direction = 0;
            }

            // With a debugger attached, exceptions are left uncaught so the debugger stops where
            // they are thrown. Otherwise, thread aborts end the animation silently and any other
            // exception is shown in a dialog.
            if (Debugger.IsAttached)
            {
                this.MainAnimationThread();
            }
            else
            {
                try
                {
                    this.MainAnimationThread();
                }
                catch (ThreadAbortException)
                {
                }
                catch (XThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    new XRtlExceptionDialog().ShowDialog(ex);
                }
            }

            // Reached after the key press or after a caught exception. It joins the routine
            // threads before the application is told to exit.
            MELMEREN.XSpace.XSpace.JoinAnimationThreads();
            Application.Exit();  // ensure the application is terminated in case of fatal error
        }

        [DebuggerHidden]
        private void InitializeInstance()
        {
            base.PrepareBaltieSprite();
            this.Text = "Uloha1_Jidelna - MELMEREN Baltie 4 C#";
        }

        [DebuggerHidden]
        private void InitializeBalties()
        {
            // baltie0 reuses the form's own Baltie rather than creating a new one, so only five
            // Balties are added to the space here.
            this.baltie0 = base.Baltie;
            // Each new Baltie gets an RGB color and is added to BaltieSpace, so the reset loop in
            // Animation covers it.
            this.baltie1 = new Baltie(Color.FromArgb(255, 36, 0));
            base.BaltieSpace.Add(this.baltie1);
            this.baltie2 = new Baltie(Color.FromArgb(255, 255, 0));
            base.BaltieSpace.Add(this.baltie2);
            this.baltie3 = new Baltie(Color.FromArgb(0, 170, 0));
            base.BaltieSpace.Add(this.baltie3);
            this.baltie6 = new Baltie(Color.FromArgb(255, 145, 170));
            base.BaltieSpace.Add(this.baltie6);
            this.baltie8 = new Baltie(Color.FromArgb(0, 218, 255));
            base.BaltieSpace.Add(this.baltie8);
        }

        private void MainAnimationThread()
        {
            // All six Balties are shown and set to speed 9 before any thread starts, so every
            // routine begins with a visible Baltie at the same speed.
            this.baltie0.Show();
            this.baltie1.Show();
            this.baltie2.Show();
            this.baltie3.Show();
            this.baltie6.Show();
            this.baltie8.Show();
            this.baltie0.Speed = 9;
            this.baltie1.Speed = 9;
            this.baltie2.Speed = 9;
            this.baltie3.Speed = 9;
            this.baltie6.Speed = 9;
            this.baltie8.Speed = 9;
            // Each XAnimationThread runs one routine, and the six routines run side by side.
            new MELMEREN.XSpace.XAnimationThread(new XThreadStart(this._AnimationThread1)).Start();
            new MELMEREN.XSpace.XAnimationThread(new XThreadStart(this._AnimationThread2)).Start();
            new MELMEREN.XSpace.XAnimationThread(new XThreadStart(this._AnimationThread3)).Start();
            new MELMEREN.XSpace.XAnimationThread(new XThreadStart(this._AnimationThread4)).Start();
            new MELMEREN.XSpace.XAnimationThread(new XThreadStart(this._AnimationThread5)).Start();
            new MELMEREN.XSpace.XAnimationThread(new XThreadStart(this._AnimationThread6)).Start();
            // Blocks this thread until a key is pressed while the routine threads keep running.
            // Returning from here lets Animation join those threads and exit.
            this.Panel.WaitForKey();
        }
        /// <summary>
        /// Each wrapper fits one routine to the XThreadStart signature; the thread argument is not
        /// used.
        /// </summary>
        private void _AnimationThread1(IXThread thisThread)
        {
            Fialovy_Baltik();
        }
        private void _AnimationThread2(IXThread thisThread)
        {
            Cerveny_Baltik();
        }
        private void _AnimationThread3(IXThread thisThread)
        {
            Zluty_Baltik();
        }
        private void _AnimationThread4(IXThread thisThread)
        {
            Zeleny_Baltik();
        }
        private void _AnimationThread5(IXThread thisThread)
        {
            Ruzovy_Baltik();
        }
        private void _AnimationThread6(IXThread thisThread)
        {
            Modry_Baltik();
        }

        protected static readonly System.Random RandomGenerator = new System.Random();
        private void Fialovy_Baltik()
        {
            // Overrides the reset position. The six routines start with a first argument of 0 or 1
            // and a third argument of 0, 4 or 8, so each pair of Balties shares a third value.
            baltie0.SetPosition(0, 0, 0);
            baltie0.TurnRight();
            // Each iteration conjures two items, steps right one cell, steps forward one cell,
            // turns left, conjures three items, goes two cells, turns round, conjures three more,
            // goes one cell and turns back. With quarter turns and one-cell steps, the sideways
            // moves are +1, -2 and +1, so each iteration nets one cell forward and 3 iterations
            // advance 3 cells.
            for (int i = 0; (i < 3); i += 1)
            {
                baltie0.Conjure("MELMEREN.32.sgpm");
                baltie0.Conjure("MELMEREN.52.sgpm");
                baltie0.TurnRight();
                baltie0.Go();
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnLeft();
                baltie0.Conjure("MELMEREN.50.sgpm");
                baltie0.Conjure("MELMEREN.38.sgpm");
                baltie0.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie0.Go();
                }
                baltie0.TurnRight();
                baltie0.TurnRight();
                baltie0.Conjure("MELMEREN.50.sgpm");
                baltie0.Conjure("MELMEREN.38.sgpm");
                baltie0.Conjure("MELMEREN.78.sgpm");
                baltie0.Go();
                baltie0.TurnLeft();
            }
            // TurnLeft, Go, Go, TurnLeft reverses the heading two cells to the side, then Recede
            // runs before the second pass. The second loop mirrors every turn of the first, so it
            // also nets one cell forward per iteration, over 6 iterations.
            baltie0.TurnLeft();
            baltie0.Go();
            baltie0.Go();
            baltie0.TurnLeft();
            baltie0.Recede();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie0.Conjure("MELMEREN.32.sgpm");
                baltie0.Conjure("MELMEREN.52.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
                baltie0.Go();
                baltie0.TurnRight();
                baltie0.Conjure("MELMEREN.50.sgpm");
                baltie0.Conjure("MELMEREN.38.sgpm");
                baltie0.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie0.Go();
                }
                baltie0.TurnLeft();
                baltie0.TurnLeft();
                baltie0.Conjure("MELMEREN.50.sgpm");
                baltie0.Conjure("MELMEREN.38.sgpm");
                baltie0.Conjure("MELMEREN.78.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
            // Hiding ends this Baltie's part, and the thread then returns.
            baltie0.Hide();
        }
        private void Cerveny_Baltik()
        {
            baltie1.SetPosition(1, 0, 0);
            baltie1.TurnLeft();
            // Starts with the mirror image of the first pass in Fialovy_Baltik, turning left
            // first. This keeps the one-cell net advance per iteration.
            for (int i = 0; (i < 3); i += 1)
            {
                baltie1.Conjure("MELMEREN.32.sgpm");
                baltie1.Conjure("MELMEREN.52.sgpm");
                baltie1.TurnLeft();
                baltie1.Go();
                baltie1.TurnRight();
                baltie1.Go();
                baltie1.TurnRight();
                baltie1.Conjure("MELMEREN.50.sgpm");
                baltie1.Conjure("MELMEREN.38.sgpm");
                baltie1.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie1.Go();
                }
                baltie1.TurnLeft();
                baltie1.TurnLeft();
                baltie1.Conjure("MELMEREN.50.sgpm");
                baltie1.Conjure("MELMEREN.38.sgpm");
                baltie1.Conjure("MELMEREN.78.sgpm");
                baltie1.Go();
                baltie1.TurnRight();
            }
            // Go, TurnRight, Go, TurnRight shifts one cell and reverses the heading. The loop then
            // conjures a single item on each of 6 cells, a plain row unlike the grouped items of
            // the first pass.
            baltie1.Go();
            baltie1.TurnRight();
            baltie1.Go();
            baltie1.TurnRight();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie1.Conjure("MELMEREN.32.sgpm");
                baltie1.Go();
            }
            // Another reversal two cells over and a Recede are followed by a second plain row of 6
            // cells.
            baltie1.TurnLeft();
            baltie1.Go();
            baltie1.Go();
            baltie1.TurnLeft();
            baltie1.Recede();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie1.Conjure("MELMEREN.32.sgpm");
                baltie1.Go();
            }
            baltie1.Hide();
        }
        private void Zluty_Baltik()
        {
            // Follows the same sequence as Fialovy_Baltik, starting from 0, 0, 4.
            baltie2.SetPosition(0, 0, 4);
            baltie2.TurnRight();
            for (int i = 0; (i < 3); i += 1)
            {
                baltie2.Conjure("MELMEREN.32.sgpm");
                baltie2.Conjure("MELMEREN.52.sgpm");
                baltie2.TurnRight();
                baltie2.Go();
                baltie2.TurnLeft();
                baltie2.Go();
                baltie2.TurnLeft();
                baltie2.Conjure("MELMEREN.50.sgpm");
                baltie2.Conjure("MELMEREN.38.sgpm");
                baltie2.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie2.Go();
                }
                baltie2.TurnRight();
                baltie2.TurnRight();
                baltie2.Conjure("MELMEREN.50.sgpm");
                baltie2.Conjure("MELMEREN.38.sgpm");
                baltie2.Conjure("MELMEREN.78.sgpm");
                baltie2.Go();
                baltie2.TurnLeft();
            }
            baltie2.TurnLeft();
            baltie2.Go();
            baltie2.Go();
            baltie2.TurnLeft();
            baltie2.Recede();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie2.Conjure("MELMEREN.32.sgpm");
                baltie2.Conjure("MELMEREN.52.sgpm");
                baltie2.TurnLeft();
                baltie2.Go();
                baltie2.TurnRight();
                baltie2.Go();
                baltie2.TurnRight();
                baltie2.Conjure("MELMEREN.50.sgpm");
                baltie2.Conjure("MELMEREN.38.sgpm");
                baltie2.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie2.Go();
                }
                baltie2.TurnLeft();
                baltie2.TurnLeft();
                baltie2.Conjure("MELMEREN.50.sgpm");
                baltie2.Conjure("MELMEREN.38.sgpm");
                baltie2.Conjure("MELMEREN.78.sgpm");
                baltie2.Go();
                baltie2.TurnRight();
            }
            baltie2.Hide();
        }
        private void Zeleny_Baltik()
        {
            // Follows the same sequence as Cerveny_Baltik, starting from 1, 0, 4.
            baltie3.SetPosition(1, 0, 4);
            baltie3.TurnLeft();
            for (int i = 0; (i < 3); i += 1)
            {
                baltie3.Conjure("MELMEREN.32.sgpm");
                baltie3.Conjure("MELMEREN.52.sgpm");
                baltie3.TurnLeft();
                baltie3.Go();
                baltie3.TurnRight();
                baltie3.Go();
                baltie3.TurnRight();
                baltie3.Conjure("MELMEREN.50.sgpm");
                baltie3.Conjure("MELMEREN.38.sgpm");
                baltie3.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie3.Go();
                }
                baltie3.TurnLeft();
                baltie3.TurnLeft();
                baltie3.Conjure("MELMEREN.50.sgpm");
                baltie3.Conjure("MELMEREN.38.sgpm");
                baltie3.Conjure("MELMEREN.78.sgpm");
                baltie3.Go();
                baltie3.TurnRight();
            }
            baltie3.Go();
            baltie3.TurnRight();
            baltie3.Go();
            baltie3.TurnRight();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie3.Conjure("MELMEREN.32.sgpm");
                baltie3.Go();
            }
            baltie3.TurnLeft();
            baltie3.Go();
            baltie3.Go();
            baltie3.TurnLeft();
            baltie3.Recede();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie3.Conjure("MELMEREN.32.sgpm");
                baltie3.Go();
            }
            baltie3.Hide();
        }
        private void Ruzovy_Baltik()
        {
            // Follows the same sequence as Fialovy_Baltik, starting from 0, 0, 8.
            baltie6.SetPosition(0, 0, 8);
            baltie6.TurnRight();
            for (int i = 0; (i < 3); i += 1)
            {
                baltie6.Conjure("MELMEREN.32.sgpm");
                baltie6.Conjure("MELMEREN.52.sgpm");
                baltie6.TurnRight();
                baltie6.Go();
                baltie6.TurnLeft();
                baltie6.Go();
                baltie6.TurnLeft();
                baltie6.Conjure("MELMEREN.50.sgpm");
                baltie6.Conjure("MELMEREN.38.sgpm");
                baltie6.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie6.Go();
                }
                baltie6.TurnRight();
                baltie6.TurnRight();
                baltie6.Conjure("MELMEREN.50.sgpm");
                baltie6.Conjure("MELMEREN.38.sgpm");
                baltie6.Conjure("MELMEREN.78.sgpm");
                baltie6.Go();
                baltie6.TurnLeft();
            }
            baltie6.TurnLeft();
            baltie6.Go();
            baltie6.Go();
            baltie6.TurnLeft();
            baltie6.Recede();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie6.Conjure("MELMEREN.32.sgpm");
                baltie6.Conjure("MELMEREN.52.sgpm");
                baltie6.TurnLeft();
                baltie6.Go();
                baltie6.TurnRight();
                baltie6.Go();
                baltie6.TurnRight();
                baltie6.Conjure("MELMEREN.50.sgpm");
                baltie6.Conjure("MELMEREN.38.sgpm");
                baltie6.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie6.Go();
                }
                baltie6.TurnLeft();
                baltie6.TurnLeft();
                baltie6.Conjure("MELMEREN.50.sgpm");
                baltie6.Conjure("MELMEREN.38.sgpm");
                baltie6.Conjure("MELMEREN.78.sgpm");
                baltie6.Go();
                baltie6.TurnRight();
            }
            baltie6.Hide();
        }
        private void Modry_Baltik()
        {
            // Starts like Cerveny_Baltik, from 1, 0, 8.
            baltie8.SetPosition(1, 0, 8);
            baltie8.TurnLeft();
            for (int i = 0; (i < 3); i += 1)
            {
                baltie8.Conjure("MELMEREN.32.sgpm");
                baltie8.Conjure("MELMEREN.52.sgpm");
                baltie8.TurnLeft();
                baltie8.Go();
                baltie8.TurnRight();
                baltie8.Go();
                baltie8.TurnRight();
                baltie8.Conjure("MELMEREN.50.sgpm");
                baltie8.Conjure("MELMEREN.38.sgpm");
                baltie8.Conjure("MELMEREN.78.sgpm");
                for (int j = 0; (j < 2); j += 1)
                {
                    baltie8.Go();
                }
                baltie8.TurnLeft();
                baltie8.TurnLeft();
                baltie8.Conjure("MELMEREN.50.sgpm");
                baltie8.Conjure("MELMEREN.38.sgpm");
                baltie8.Conjure("MELMEREN.78.sgpm");
                baltie8.Go();
                baltie8.TurnRight();
            }
            // Unlike Cerveny_Baltik, this routine stops after the first plain row of 6, with no
            // second reversal or row before Hide.
            baltie8.Go();
            baltie8.TurnRight();
            baltie8.Go();
            baltie8.TurnRight();
            for (int i = 0; (i < 6); i += 1)
            {
                baltie8.Conjure("MELMEREN.32.sgpm");
                baltie8.Go();
            }
            baltie8.Hide();
        }
    }
}
