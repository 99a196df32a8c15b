/*
 * Runs a Baltie scene on the form's animation thread. Both Balties start at the origin. The form's
 * own Baltie lays a square field of ground tiles and then a border of a second model, and both
 * Balties are repositioned. The red Baltie is given a velocity, and then the form's Baltie is
 * steered from the keyboard in an endless loop that turns it right whenever the border model lies
 * ahead. Animation drives the whole sequence, and InitializeBalties must run before any method
 * that uses baltie0 or baltie1.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using MELMEREN.Baltie;
using MELMEREN.XSpace;
using MELMEREN.XUtility;

namespace BaltieProject
{
    /// <summary>
    /// Constitutes a Baltie form with a main animation thread.
    /// </summary>
    public class BaltieProjectForm : MELMEREN.Baltie.BaltieForm
    {
        /// <summary>A random number generator.</summary>
        protected static readonly Random RandomGenerator = new Random();

        /// <summary>
        /// Set in InitializeBalties: baltie0 is the form's own Baltie and baltie1 is a second
        /// Baltie added to the space.
        /// </summary>
        private MELMEREN.Baltie.Baltie baltie0;
        private MELMEREN.Baltie.Baltie baltie1;

        /// <summary>
        /// Initializes a new instance of the BaltieProjectForm class.
        /// </summary>
        public BaltieProjectForm()
        {
            this.InitializeInstance();
        }

        /// <summary>
        /// Entry point of the application.
        /// </summary>
        [DebuggerHidden()]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run(new BaltieProjectForm());
        }

        /// <summary>
        /// Represents the main animation thread method.
        /// </summary>
        /// <param name="thisThread">The current animation thread.</param>
        [DebuggerHidden()]
        protected override void Animation(IXThread thisThread)
        {
            // Binding must come first so that the reset loop below also covers the newly added
            // baltie1.
            this.InitializeBalties();
            foreach (Baltie currentBaltie in this.BaltieSpace.Balties)
            {
                currentBaltie.SetPosition(0, 0, 0);
                currentBaltie.Direction = 0.0f;
            }

            // With a debugger attached, exceptions propagate so they break in the debugger;
            // otherwise abort exceptions are swallowed and any other exception is shown in a
            // dialog.
            if (Debugger.IsAttached) this.MainAnimationThread();
            else
            {
                try { this.MainAnimationThread(); }
                catch (ThreadAbortException) { /* Applied thread abortion */ }
                catch (XThreadAbortException) { /* Applied thread abortion */ }
                catch (Exception e)
                { new MELMEREN.XRtlExceptionDialog().ShowDialog(e); }
            }
            // Runs whether the main thread finished or its exception was caught, waiting for the
            // animation threads before the application exits.
            XSpace.JoinAnimationThreads();
            Application.Exit();
        }

        /// <summary>
        /// Initializes the new instance of Baltie project form.
        /// </summary>
        [DebuggerHidden()]
        private void InitializeInstance()
        {
            this.PrepareBaltieSprite();
            this.Text = "Uloha3_honicka - MELMEREN Baltie 4 C#";
        }

        /// <summary>
        /// Binds the Baltie accessors with existing Baltie objects.
        /// </summary>
        [DebuggerHidden()]
        private void InitializeBalties()
        {
            baltie0 = Baltie;
            baltie1 = new MELMEREN.Baltie.Baltie(Color.FromArgb(255, 36, 0));
            BaltieSpace.Add(baltie1);
        }

        /// <summary>
        /// Represents the main animation thread method.
        /// </summary>
        private void MainAnimationThread()
        {
            baltie0.Show();
            baltie1.Show();
            // Speed 10 is used while laying tiles; it drops to 9 once the field and border are
            // done.
            baltie0.Speed=10;
            travnik();
            Plot();
            baltie0.Speed=9;
            Baltici();
            Cerveny_Baltik();
            Ovladani();
            Panel.WaitForKey();
        }
        private void travnik()
        {
            // Each pass lays two rows of 10 tiles, one going out and one coming back, so 5 passes
            // give a 10 by 10 field of 100 tiles.
            for (int i = 0; i < 5; i++)
            {
                for (int q = 0; q < 10; q++)
                {
                    baltie0.Conjure("MELMEREN.57.sgpm");
                    baltie0.Go();
                }
                // Two left turns with a step between them move to the next row facing back; the
                // two right turns at the end of the pass restore the starting heading.
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnLeft();
                baltie0.Recede();
                for (int q = 0; q < 10; q++)
                {
                    baltie0.Conjure("MELMEREN.57.sgpm");
                    baltie0.Go();
                }
                baltie0.TurnRight();
                baltie0.Go();
                baltie0.TurnRight();
                baltie0.Recede();
            }

        }
        private void Plot()
        {
            baltie0.Go();
            baltie0.TurnRight();
            // On each side the Baltie conjures ahead, steps left and faces forward again, so it
            // walks along the side with the models in front of it; four sides of 10 give 40
            // models.
            for (int i = 0; i < 4; i++)
            {
                for (int q = 0; q < 10; q++)
                {
                    baltie0.Conjure("MELMEREN.34.sgpm");
                    baltie0.TurnLeft();
                    baltie0.Go();
                    baltie0.TurnRight();
                }
                baltie0.Go();
                baltie0.TurnRight();
            }
        }
        private void Baltici()
        {
            baltie0.SetPosition(0, 0, 1);
            // Two right turns reverse whatever heading the Baltie had.
            for (int i = 0; i <2; i++)///natáčení Baltíka do příslušného směru¨
            {
                baltie0.TurnRight();
            }
            // The red Baltie starts at (-9, 0, 10) and turns right before it is given a velocity.
            baltie1.SetPosition(-9, 0, 10);
            baltie1.TurnRight();
        }
        private void Cerveny_Baltik()
        {
            // The border check below runs only once, right after the velocity is set.
            baltie1.Sprite.SetVelocity(6, 0, 1);
            if (baltie1.IsModelInFrontOfBaltie("MELMEREN.34.sgpm"))
                baltie1.TurnRight();
        }
        private void Ovladani()
        {

            // The loop has no exit condition; each iteration handles one input.
            for (int i = 0; ; i++)
            {
                Panel.InputQueue.WaitForInput();
                if (Panel.InputQueue.LastKey == System.Windows.Forms.Keys.Up) baltie0.Go();///šipka nahoru
                if (Panel.InputQueue.LastKey == System.Windows.Forms.Keys.Right) baltie0.TurnRight();///šipka doprava


                if (Panel.InputQueue.LastKey == System.Windows.Forms.Keys.Left)///šipka doleva
                {

                    baltie0.TurnLeft();
                    
                }
                // Checked after every input, including keys other than the three arrows, so the
                // Baltie turns right instead of staying faced toward the border model.
                if (baltie0.IsModelInFrontOfBaltie("MELMEREN.34.sgpm"))
                    baltie0.TurnRight();
                // Discards input gathered while the step ran, so the next wait needs new input.
                Panel.InputQueue.ClearInputQueue();
            }
        }
    }
}
