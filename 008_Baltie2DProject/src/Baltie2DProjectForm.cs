/*
 * Runs a two-Baltie animation: it places both Balties at the bottom-left facing right and walks
 * each one to a starting spot. It then loops forever, each round animating a sprite at a random
 * height one way and then back. nahodaa and nahodab choose those heights into shared fields that
 * the loop reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Baltie2DProject
{
	public class Baltie2DProjectForm : MELMEREN.Baltie2D.Baltie2DForm
	{
		MELMEREN.Baltie2D.Baltie2D baltie0;
		MELMEREN.Baltie2D.Baltie2D baltie1;
		public Baltie2DProjectForm()
		{
			InitializeInstance();
		}

		[System.Diagnostics.DebuggerHidden]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run(new Baltie2DProjectForm());
		}


		[System.Diagnostics.DebuggerHidden]
		protected override void Animation(MELMEREN.XUtility.IXThread thisThread)
		{
			// This must run before the loop so that baltie1 is already in BaltieArea and gets the
			// same start position and direction.
			InitializeBalties();
			foreach (var b in BaltieArea.Balties)
			{
				b.SetPosition(0, BaltieArea.FieldCountY - 1);
				b.Direction = MELMEREN.Baltie2D.Baltie2DDirection.Right;
			}

			// With a debugger attached, exceptions go uncaught, so the debugger stops where they
			// are thrown.
			if (System.Diagnostics.Debugger.IsAttached)
			{
				MainAnimationThread();
			}
			else
			{
				try
				{
					MainAnimationThread();
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
				catch (MELMEREN.XUtility.XThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					new MELMEREN.XRtlExceptionDialog().ShowDialog(ex);
				}
			}

			// The animation loop has no exit, so this line is reached only after
			// MainAnimationThread throws.
			MELMEREN.XSpace.XSpace.JoinAnimationThreads();
			Application.Exit();
		}
		
		
		[System.Diagnostics.DebuggerHidden]
		private void InitializeInstance()
		{
			PrepareBaltieSprite();
			Text = "koulovačka - MELMEREN Baltie 4 C#";
		}
		
		
		[System.Diagnostics.DebuggerHidden]
		private void InitializeBalties()
		{
			baltie0 = Baltie;
			baltie1 = new MELMEREN.Baltie2D.Baltie2D(Color.FromArgb(0xFF, 0x24, 0x00));
			BaltieArea.Add(baltie1);
		}

		protected static readonly Random RandomGenerator = new Random();
        /// <summary>
        /// Heights written by nahodaa and nahodab just before the loop reads them.
        /// </summary>
        float y;
        int nahoda;
        float y2;

        private void MainAnimationThread()
		{
            baltie0.Show();
            for (int i = 0; i < 12; i++)
			{
				baltie0.Go();
			}
			
			baltie0.TurnLeft();
			
			for (int i = 0; i < 4; i++)
			{
				baltie0.Go();
			}
			
			baltie0.TurnLeft();
			
			baltie1.Show();
			
			for (int i = 0; i < 2; i++)
			{
				baltie1.Go();
			}
			
			baltie1.TurnLeft();
			
			for (int i = 0; i < 4; i++)
			{
				baltie1.Go();
			}
			
			baltie1.TurnRight();
			
            // Each round appends two animations, so round i's entries sit at 2*i and 2*i+1 (round
            // 1 uses 2 and 3), which holds only while the table held nothing before.
            for (int i = 0 ; ; ) {
                nahodaa();
    
				BaltieArea.AnimationTable.AddAnimation(14001, 468f, 145f, 78f, y);
				BaltieArea.AnimationTable[2 * i].Start();
				// 200.0 / 100 evaluates to 2.0.
				Panel.WaitForKey(200.0 / 100);
				BaltieArea.AnimationTable[2 * i].Sprite.Visible = false;

                nahodab();
				// Same call with 468 and 78 swapped, using height y2.
				BaltieArea.AnimationTable.AddAnimation(14001, 78f, 145f, 468f, y2);
				BaltieArea.AnimationTable[2 * i + 1].Start();
				Panel.WaitForKey(200.0 / 100);
				BaltieArea.AnimationTable[2 * i + 1].Sprite.Visible = false;

                i++;
            }
        }

        void nahodaa()
        {
            // Next(1, 7) returns 1 to 6, each mapped to a height from 87 to 232, 29 apart; for
            // example, 3 gives 203.
            nahoda = RandomGenerator.Next(1, 7);
            if (nahoda == 1) { y = 145; }
            if (nahoda == 2) { y = 174; }
            if (nahoda == 3) { y = 203; }
            if (nahoda == 4) { y = 232; }
            if (nahoda == 5) { y = 116; }
            if (nahoda == 6) { y = 87; }
            if (nahoda == 7) { y = 58; }
            
        }

        void nahodab()
        {
            // Same mapping as nahodaa but written to y2; nahoda is shared, so each call overwrites
            // the other's draw.
            nahoda = RandomGenerator.Next(1, 7);
            if (nahoda == 1) { y2 = 145; }
            if (nahoda == 2) { y2 = 174; }
            if (nahoda == 3) { y2 = 203; }
            if (nahoda == 4) { y2 = 232; }
            if (nahoda == 5) { y2 = 116; }
            if (nahoda == 6) { y2 = 87; }
            if (nahoda == 7) { y2 = 58; }

        }
    }
}
