/*
 * Plays a scripted 3D snow scene with the Baltie character and exits when it ends. Main starts the
 * form's message loop, and the Animation override runs the script on the animation thread. That
 * thread resets every Baltie to the origin, assigns baltie0, then runs padání, prostor and
 * sněhulák in that order, then a closing walk. All scene steps conjure and move objects through
 * the shared baltie0 field, so it must be assigned before any of them runs.
 */
using System;
using System.Windows.Forms;

using MELMEREN;
using MELMEREN.XUtility;
using MELMEREN.XSpace;
using MELMEREN.Baltie;

using System.Drawing;
using System.Threading;
using System.Diagnostics;

namespace BaltieProject
{
    public class BaltieProjectForm : BaltieForm
    {
    //Add field member declarations and method implementations for the BaltieProject project in this part of the source code.

        public BaltieProjectForm()
        {
            InitializeInstance();
        }

    //This method must not be removed! It is the entry point of a BaltieProject C# application!
        [DebuggerHidden]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run( new BaltieProjectForm() );
        }

    //This method must not be removed! It is the entry point of the main animation thread for the BaltieProject application!
        [DebuggerHidden]
        protected override void Animation(IXThread thisThread)
        {
            //Perform initializations specified by the designer in this method:
            InitializeBalties();

            // Each Baltie starts at the origin facing direction 0, so the relative Go and Turn
            // moves in the scene methods begin from a known place.
            foreach(Baltie aBaltie in BaltieSpace.Balties)
            {
                aBaltie.SetPosition(0,0,0);
                aBaltie.Direction = 0.0f; //north
            }

            //Start the main animation in this method:
            if(Debugger.IsAttached)
                MainAnimationThread();
            else
            {
                // Exceptions are caught only without a debugger, so under a debugger they stop
                // where thrown. Thread aborts end the script silently, and any other exception is
                // shown in a dialog.
                try
                {
                    MainAnimationThread();
                }
                catch(ThreadAbortException)
                { }
                catch(XThreadAbortException)
                { }
                catch(Exception exception)
                {
                    new XRtlExceptionDialog().ShowDialog(exception);
                }
            }

            // Runs whether the script finished or failed, so the application always exits once
            // Animation returns.
            MELMEREN.XSpace.XSpace.JoinAnimationThreads();
            Application.Exit();
        }

        [DebuggerHidden]
        private void InitializeInstance()
        {
            PrepareBaltieSprite();

            Text = "příběh - MELMEREN Baltie 4 C#";
        }

        [DebuggerHidden]
        private void InitializeBalties()
        {
            // Every scene method conjures and moves through baltie0, so this assignment must come
            // before MainAnimationThread.
            baltie0 = Baltie;
        }
        
        private MELMEREN.Baltie.Baltie	baltie0;
		protected static readonly Random RandomGenerator = new Random();

        private void MainAnimationThread()
        {
            // Each step blocks on its own waits, so they play one after another. The moves below
            // continue from wherever prostor left baltie0.
            padání();
            prostor();
            sněhulák();
            

            //scénář
    

            baltie0.TurnLeft();
            // Two left turns reverse the direction before the four steps.
            baltie0.TurnLeft();

            for(int i = 0; i<4; i++)
                baltie0.Go();

            baltie0.Conjure("MELMEREN.52.sgpm");
            baltie0.Conjure("MELMEREN.50.sgpm");

            baltie0.Conjure("MELMEREN.74.sgpm"); //pani
            baltie0.Conjure("MELMEREN.109.sgpm");

            // After a key press, control returns to Animation, which then exits the application.
            Panel.WaitForKey();
        }

        private MELMEREN.XSpace.XSprite sníh;
        private float x;
        /// <summary>
        /// Only moves the sprite currently held in sníh. The x parameter hides the field of the
        /// same name.
        /// </summary>
        private void snih(float x, float y, float z)
        {
            sníh.SetPosition(x, y, z);
        }

        private float polomer;
        private XSprite koule, kouledva, kouletri;

        private void padání()
        {
            // Four rounds, each conjuring a fresh sprite, dropping it twice, then hiding it rather
            // than reusing it.
            for (int j = 0; j < 4; j++)
                {
                
                    sníh = baltie0.Conjure("MELMEREN.100.sgpm");
                    
                    // x falls from 20 toward 0 by 0.1 per step with a 0.01 wait each time, which
                    // is about 200 positions per drop.
                    for (x = 20.0f; x >= 0; Panel.WaitForKey(0.01), x -= 0.1f)
                    {
                        snih(0.0f, x, 0.0f);
                    }

                    // Same drop again, at x coordinate 4.
                    for (x = 20.0f; x >= 0; Panel.WaitForKey(0.01), x -= 0.1f)
                    {
                        snih(4.0f, x, 0.0f);
                    }
                    sníh.Visible = false;
                }
        }


        //pozadí
        private void prostor()
        {
            // Steps left one square, turns back, then goes two more before building the
            // background.
            baltie0.TurnLeft();
            baltie0.Go();
            baltie0.TurnRight();
            baltie0.Go();
            baltie0.Go();

           
            Panel.SkyBox = new XSkyBox(new XBoxTextures(typeof(XSkyBox), "RENSANIA.Images.SkyBox3.jpg")); //obloha
            baltie0.Conjure("MELMEREN.2.sgpg");

            baltie0.Go();
            baltie0.Conjure("posteů.sgpg");
            baltie0.Go();
            baltie0.Show();
            Panel.TextArea2D.AddText("Baltík: ,,Tak jsem  se probudil.\"");
            Panel.TextArea2D.AddText("Baltík: ,,JUCHŮŮŮŮŮ!! Venku je sníh!!!");
            


            // Turns around and walks four squares back.
            baltie0.TurnLeft();
            baltie0.TurnLeft();


            baltie0.Go();
            baltie0.Go();
            baltie0.Go();
            baltie0.Go();


        }

        private void sněhulák()
        {
            // Three sprites from one model become the stacked balls. Only the second and third are
            // repositioned.
            koule = baltie0.Conjure("MELMEREN.100.sgpm");
            kouledva = baltie0.Conjure("MELMEREN.100.sgpm");
            kouletri = baltie0.Conjure("MELMEREN.100.sgpm");


            // Scale grows 1 to 20 in steps of 1 with a 0.2 wait each, so 20 steps. The other two
            // balls use 15 and 10 steps, making each ball smaller than the one below.
            for (polomer = 1.0f; polomer <= 20.0f; polomer++, Panel.WaitForKey(0.2))
            {
                koule.SetScale(polomer, polomer, polomer);
            }

            for (polomer = 1.0f; polomer <= 15.0f; polomer++, Panel.WaitForKey(0.2))
            {
                // Setting the same position on every pass does not change the result.
                kouledva.SetPosition(-1.0f, 1.5f, -1.0f);
                kouledva.SetScale(polomer, polomer, polomer);
            }

            for (polomer = 1.0f; polomer <= 10.0f; polomer++, Panel.WaitForKey(0.2))
            {
                kouletri.SetPosition(-1.0f, 2.5f, -1.0f);
                kouletri.SetScale(polomer, polomer, polomer);
            }

            // Adds a cylinder just above the top ball at y 2.5 and a thin box at that ball's
            // height, both at fixed coordinates.
            Panel.Primitives.AddCylinder(-1.0f, 3.15f, -1.0f, 0.5f, 0.5f, 1.0f, 10, Color.FromArgb(128, 0, 255), true);
            Panel.Primitives.AddBox(-1.0f, 2.5f, -1.0f, -0.05f, -0.1f, 1.0f, Color.FromArgb(255, 128, 0), true);

        }

    }
}
