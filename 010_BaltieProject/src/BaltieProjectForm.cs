/*
 * Runs a scripted 3D Baltie animation inside a Windows Forms window. Main starts the message loop,
 * and the base form calls Animation with the animation thread. Animation binds baltie0, resets
 * every Baltie, runs MainAnimationThread, then joins the animation threads and exits the
 * application. MainAnimationThread sets up the sky and camera, clears the space, shows a greeting,
 * makes Baltie hop, builds a house from conjured pieces and then waits for a key.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX;
using MELMEREN;
using MELMEREN.Baltie;
using MELMEREN.XUtility;
using MELMEREN.XSpace;
using XVector3 = Microsoft.DirectX.Vector3;
using BColor = System.Drawing.Color;
using SFont = System.Drawing.FontStyle;
using ReflectionModifiers = System.Reflection.BindingFlags;

namespace BaltieProject
{
	public class BaltieProjectForm : BaltieForm
	{
		/// <summary>
		/// Null until InitializeBalties runs inside Animation, so every scene method that uses it
		/// must be called after that point.
		/// </summary>
		private Baltie baltie0;

		public BaltieProjectForm() { InitializeInstance(); }
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			// Application.Run blocks until Application.Exit is called at the end of Animation.
			Application.Run(new BaltieProjectForm());
		}
		protected override void Animation(IXThread thisThread)
		{
			// Must precede MainAnimationThread, which reads baltie0 on its first line.
			InitializeBalties();
			// Every Baltie in the space is put at the origin with heading 0, not just baltie0, so
			// the building steps start from a known pose.
			foreach(Baltie thisBaltie in BaltieSpace.Balties)
			{
				thisBaltie.SetPosition(0, 0, 0);
				thisBaltie.Direction = 0;
			}

			// With a debugger attached, exceptions are not caught, so the debugger stops where
			// they are thrown and the join and exit below are skipped. Otherwise thread-abort
			// exceptions end the script silently, and any other exception is shown in a dialog
			// before the application shuts down.
			if(System.Diagnostics.Debugger.IsAttached) MainAnimationThread();
			else try { MainAnimationThread(); }
			catch(System.Threading.ThreadAbortException) { }
			catch(XThreadAbortException) { }
			catch(Exception error) { new XRtlExceptionDialog().ShowDialog(error); }
			// terminate if XAnimationPanel has not (e.g. dialog)
			MELMEREN.XSpace.XSpace.JoinAnimationThreads();
			// Ends the Application.Run call in Main.
			Application.Exit();
		}
		private void InitializeInstance()
		{
			PrepareBaltieSprite();
			Text = "pribeh - MELMEREN Baltie 4 C#";
		}
		private void InitializeBalties() { this.baltie0 = Baltie; }
		private void MainAnimationThread()
		{
            baltie0.Show();
            baltie0.Speed = 10;
            // The sky box textures are looked up from the XSkyBox type together with the given
            // resource name.
            Panel.SkyBox = new XSkyBox(new XBoxTextures(typeof(XSkyBox), "RENSANIA.Images.SkyBox3.jpg"));
            // Moves the camera to a state built from a position and three degree values; the last
            // argument is passed to AnimateRelative.
            Panel.ViewportController.AnimateRelative(XViewportMouseControllerState.CreateDgr(new Vector3(5, 8, 0), 15, 0, 0), 1);
            // Empties the Baltie space so the house is built on a clear scene.
            Odstrani_program();
            

            // The greeting is added without a wait or a clear, so it stays on screen until Baltik
            // clears the shared TextArea2D.
            Veselé_Vánoce();

            Baltik();
            Dům();
            Panel.WaitForKey();
		}

        /// <summary>
        /// Builds the house in layers using only relative moves, so the result depends on Baltie
        /// starting where Baltik left it. The ground layer is three rows of MELMEREN.32 pieces, and
        /// the rows alternate direction by turning left and then right between them.
        /// </summary>
        private void Dům() {
            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.32.sgpm");
                baltie0.Go();
            } 
            baltie0.TurnLeft();
            baltie0.Go();
            baltie0.TurnLeft();
            baltie0.Recede();

            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.32.sgpm");
                baltie0.Go();
            }
            baltie0.TurnRight();
            baltie0.Go();
            baltie0.TurnRight();
            baltie0.Recede();

            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.32.sgpm");
                baltie0.Go();
            }
            baltie0.TurnLeft();
            baltie0.TurnLeft();
            baltie0.Recede();


            // Wall ring: conjure, TurnLeft, Go, TurnRight steps Baltie one cell sideways while
            // keeping the heading, so the pieces line up. A Go and TurnRight after each side turn
            // the corner: 3 + 3 + 1 + 2 + 3 pieces.
            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.48.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
            }
            baltie0.Go();
            baltie0.TurnRight();
            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.47.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
            }
            baltie0.Go();
            baltie0.TurnRight();

            baltie0.Conjure("MELMEREN.46.sgpm");
            baltie0.TurnLeft();
            baltie0.Go();
            baltie0.TurnRight();

            for (int i = 0; i < 2; i++)
            {
                baltie0.Conjure("MELMEREN.48.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
            }

            baltie0.Go();
            baltie0.TurnRight();
            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.47.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
            }
            baltie0.Go();
            baltie0.TurnRight();
            // First raise; with the GoUp before the roof this makes two levels, which the two
            // GoDown calls at the end undo.
            baltie0.GoUp();
            // Both passes lay three MELMEREN.45 pieces, turn a corner, then place MELMEREN.41, 47
            // and 40 along the next side, covering two sides each time.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    baltie0.Conjure("MELMEREN.45.sgpm");
                    baltie0.TurnLeft();
                    baltie0.Go();
                    baltie0.TurnRight();
                }
                baltie0.Go();
                baltie0.TurnRight();


                baltie0.Conjure("MELMEREN.41.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();

                baltie0.Conjure("MELMEREN.47.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();

                baltie0.Conjure("MELMEREN.40.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
                baltie0.Go();
                baltie0.TurnRight();
            }
            baltie0.GoUp();
            baltie0.Go();

            for (int i = 0; i < 3; i++)
            {
                baltie0.Conjure("MELMEREN.43.sgpm");
                baltie0.TurnLeft();
                baltie0.Go();
                baltie0.TurnRight();
            }
            baltie0.Go();
            baltie0.TurnRight();
            baltie0.Conjure("MELMEREN.42.sgpm");

            // Four steps cross the house, and the two left turns reverse the heading so both
            // MELMEREN.42 pieces are placed facing each other.
            for (int i = 0; i < 4; i++)
                baltie0.Go();
            for (int i = 0; i < 2; i++)
                baltie0.TurnLeft();

            baltie0.Conjure("MELMEREN.42.sgpm");
            for (int i = 0; i < 3; i++)
                baltie0.Go();
            // The two GoDown calls return Baltie to ground level, matching the two GoUp calls
            // above.
            baltie0.TurnRight();
            for (int i = 0; i < 2; i++)
                baltie0.GoDown();
            baltie0.Go();
        }
        /// <summary>
        /// Steps forward once and then hops three times with a short pause after each hop. Baltie
        /// stays one cell ahead, where Dům starts.
        /// </summary>
        private void Baltik() {
            baltie0.Go();
            for (int i = 0; i < 3; i++)
            {
                baltie0.GoUp();
                baltie0.GoDown();
                Panel.WaitForKey(0.05);
            }

            // Yellow text at pixel position (500, 100); unlike the other messages it is not passed
            // the trailing true flag.
            Panel.TextArea2D.AddText("Jupí, napadl sníh!!!",
            XFontUtility.CreateFont("Comic Sans MS", 26.25f, SFont.Bold), BColor.FromArgb(255, 255, 00), 500, 100);
            Panel.WaitForKey(0.5);
            // Clear removes every text in TextArea2D, including the greeting from Veselé_Vánoce.
            Panel.TextArea2D.Clear();
        }
        /// <summary>
        /// Draws a figure from primitives, pausing 0.5 after each part. White spheres of radius 5,
        /// 3.5 and 2 are stacked at second coordinate 0, 7 and 12, with two 1.5 spheres at third
        /// coordinate ±4 beside the middle one. An orange cylinder, a blue torus with a cylinder,
        /// and small black spheres follow.
        /// </summary>
        private void Snehulak() {
            Panel.Primitives.AddSphere(20, 0, 0, 5, BColor.FromArgb(255, 255, 255), true);
            Panel.WaitForKey(0.5);

            Panel.Primitives.AddSphere(20, 7, 0, 3.5f, BColor.FromArgb(255, 255, 255), true);
            Panel.WaitForKey(0.5);
            Panel.Primitives.AddSphere(20, 7, 4, 1.5f, BColor.FromArgb(255, 255, 255), true);
            Panel.WaitForKey(0.5);
            Panel.Primitives.AddSphere(20, 7, -4, 1.5f, BColor.FromArgb(255, 255, 255), true);
            Panel.WaitForKey(0.5);
            Panel.Primitives.AddSphere(20, 12, 0, 2, BColor.FromArgb(255, 255, 255), true);
            Panel.WaitForKey(0.5);

            Panel.Primitives.AddCylinder(18, 11.5f, 0, 0.5f, 0.5f, 1, 10, BColor.FromArgb(255, 128, 0), true);
            Panel.WaitForKey(0.5);

            Panel.Primitives.AddTorus(20, 13.5f, 0, 3, 1, 10, 10, BColor.FromArgb(0, 0, 255), true);
            Panel.Primitives.AddCylinder(20, 14.5f, 0, 2, 2, 3, 10, BColor.FromArgb(0, 0, 255), true);
            Panel.WaitForKey(0.5);

            Panel.Primitives.AddSphere(15.2f, 0.2f, 0, 0.5f, BColor.FromArgb(0, 0, 0), true);
            Panel.WaitForKey(0.5);
            Panel.Primitives.AddSphere(15.8f, 2.2f, 0, 0.5f, BColor.FromArgb(0, 0, 0), true);
            Panel.WaitForKey(0.5);

            Panel.Primitives.AddSphere(16.6f, 6.2f, 0, 0.3f, BColor.FromArgb(0, 0, 0), true);
            Panel.WaitForKey(0.5);
            Panel.Primitives.AddSphere(16.6f, 8.2f, 0, 0.3f, BColor.FromArgb(0, 0, 0), true);
            Panel.WaitForKey(0.5);
            Panel.Primitives.AddSphere(18.2f, 12, 1, 0.2f, BColor.FromArgb(0, 0, 0), true);
            Panel.WaitForKey(0.5);

            Panel.Primitives.AddSphere(18.2f, 12, -1, 0.2f, BColor.FromArgb(0, 0, 0), true);
        }
        /// <summary>
        /// Two right turns reverse the heading before the steps back. Note the MELMEREN.1 piece
        /// uses the .sgpg extension, not .sgpm.
        /// </summary>
        private void Baltik_se_vraci() {
            for (int i = 0; i < 2; i++)
                baltie0.TurnRight();
            for (int i = 0; i < 2; i++)
                baltie0.Go();
            baltie0.TurnLeft();

            baltie0.Go();
            baltie0.Conjure("MELMEREN.1.sgpg");

            baltie0.Go();
            baltie0.TurnLeft();
            baltie0.Recede();

            baltie0.Conjure("MELMEREN.50.sgpm");
            baltie0.Go();
            baltie0.Recede();

        }
        /// <summary>
        /// Shows six chat lines one at a time, each cleared after its wait: 5 seconds for the first
        /// line and 2 for the rest. Purple, green and black text tell the two speakers and the
        /// status line apart.
        /// </summary>
        private void Baltík_chatuje() {
            Panel.TextArea2D.AddText("Baltík sedl k notebooku a začal chatovat s kámošem Pepou!",
            XFontUtility.CreateFont("Comic Sans MS", 20.25f, SFont.Bold), BColor.FromArgb(255, 0, 0), 0.0f, 0.0f, true);
            Panel.WaitForKey(5.0f);
            Panel.TextArea2D.Clear();

            Panel.TextArea2D.AddText("Ahoj Pepíku, jak se máš???",
            XFontUtility.CreateFont("Comic Sans MS", 15.75f, SFont.Bold), BColor.FromArgb(128, 0, 128), 0.0f, 0.0f, true);
            Panel.WaitForKey(2.0f);
            Panel.TextArea2D.Clear();

            Panel.TextArea2D.AddText("Čauky Baltíku, mám se fajn, co ty???",
            XFontUtility.CreateFont("Comic Sans MS", 15.75f, SFont.Bold), BColor.FromArgb(0, 128, 0), 0.0f, 0.0f, true);
            Panel.WaitForKey(2.0f);
            Panel.TextArea2D.Clear();

            Panel.TextArea2D.AddText("Já se mám taky dobře, co plánuješ na Vánoce???",
            XFontUtility.CreateFont("Comic Sans MS", 15.75f, SFont.Bold), BColor.FromArgb(128, 0, 128), 0.0f, 0.0f, true);
            Panel.WaitForKey(2.0f);
            Panel.TextArea2D.Clear();

            Panel.TextArea2D.AddText("Uživatel Pepík007 je offline",
            XFontUtility.CreateFont("Comic Sans MS", 15.75f, SFont.Bold), BColor.FromArgb(0, 0, 0), 0.0f, 0.0f, true);
            Panel.WaitForKey(2.0f);
            Panel.TextArea2D.Clear();

            Panel.TextArea2D.AddText("No, tak nic, no,aspoň ses mohl rozloučit!!!",
            XFontUtility.CreateFont("Comic Sans MS", 15.75f, SFont.Bold), BColor.FromArgb(128, 0, 128), 0.0f, 0.0f, true);
            Panel.WaitForKey(2.0f);
            Panel.TextArea2D.Clear();


        }

        private void Odstrani_program() {
            BaltieSpace.Clear();
        }
        /// <summary>
        /// Large dark-red text at (0, 0), with the same trailing true flag as the chat lines.
        /// </summary>
        private void Veselé_Vánoce() {
            Panel.TextArea2D.AddText("Veselé Vánoce přeje Teldador a Ixdaza", 
            XFontUtility.CreateFont("Comic Sans MS", 45.0f, SFont.Bold), BColor.FromArgb(196, 0, 0), 0.0f, 0.0f, true);
        }
        /// <summary>
        /// A single static generator is shared by all instances, so it is seeded once per process.
        /// </summary>
        protected static readonly Random RandomGenerator = new Random();
	}
}
