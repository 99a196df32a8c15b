/*
 * Builds and plays a six-runner race scene. The form's own Baltie, held in baltie0, first lays six
 * nested rectangular tracks one Conjure per step and then the start markers. Six figures are
 * placed on staggered start cells and raced at once, one animation thread each. Animation drives
 * the whole run: MainAnimationThread does the building in a fixed order, then starts the lane
 * threads. Every lane routine takes 144 steps through rychlost, which draws a new random speed
 * from the shared RandomGenerator before each step, so the finishing order changes from run to
 * run.
 */
namespace BaltieProject {
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using Microsoft.DirectX;
    using MELMEREN;
    using MELMEREN.Baltie;
    using MELMEREN.XSpace;
    using MELMEREN.XUtility;

    /// <summary>
    /// Animation overrides a hook of the BaltieForm base, which also supplies the Baltie,
    /// BaltieSpace and Panel members used below.
    /// </summary>
    public class BaltieProjectForm : BaltieForm {
        /// <summary>
        /// baltie0 builds the tracks and also races; baltie1, baltie2, baltie3, baltie4 and baltie6
        /// are the other runners; baltie8 only lays the finish line.
        /// </summary>
        private Baltie baltie0, baltie1, baltie2, baltie3, baltie4, baltie6, baltie8;

        public BaltieProjectForm() { InitializeInstance(); }

        [DebuggerHidden]
        public static void Main() {
            Application.EnableVisualStyles();
            Application.DoEvents();
            // Run blocks until Application.Exit, which Animation calls once the scene ends.
            Application.Run(new BaltieProjectForm());
        }

        [DebuggerHidden]
        protected override void Animation(IXThread thisThread) {
            // Without a debugger attached, an exception is shown in XRtlExceptionDialog and
            // control still reaches the join and Exit below. Under a debugger the exception is
            // rethrown, so the join and Exit are skipped.
            try {
                MainAnimationThread();
            } catch (Exception exception) {
                if (!Debugger.IsAttached) {
                    XRtlExceptionDialog dialog = new XRtlExceptionDialog();
                    dialog.ShowDialog(exception);
                } else {
                    throw;
                }
            }

            // Animation threads are joined first, and only then does Application.Exit end the
            // message loop that Main started.
            XSpace.JoinAnimationThreads();
            Application.Exit();
        }

        [DebuggerHidden]
        private void InitializeInstance() {
            Text = "Olympiada - MELMEREN Baltie 4 C#";
            // baltie0 refers to the inherited Baltie rather than to a new figure. The same figure
            // that builds the tracks later runs in BezeckaDrahaFialový.
            this.baltie0 = Baltie;
            // Each extra figure gets its own color and is added to BaltieSpace. The lane pairing
            // comes from the lane routines: baltie1 in Cerveny, baltie2 in Zlty, baltie3 in
            // Zeleny, baltie4 in Hnedy and baltie6 in Ruzovy.
            this.baltie1 = new Baltie(Color.FromArgb(0xFF, 0x24, 0x00));
            this.BaltieSpace.Add(this.baltie1);
            this.baltie2 = new Baltie(Color.FromArgb(0xFF, 0xFF, 0x00));
            this.BaltieSpace.Add(this.baltie2);
            this.baltie3 = new Baltie(Color.FromArgb(0x00, 0xAA, 0x00));
            this.BaltieSpace.Add(this.baltie3);
            this.baltie4 = new Baltie(Color.FromArgb(0x91, 0x24, 0x00));
            this.BaltieSpace.Add(this.baltie4);
            this.baltie6 = new Baltie(Color.FromArgb(0xFF, 0x91, 0xAA));
            this.BaltieSpace.Add(this.baltie6);
            // baltie8 takes no part in the race; Finish uses it.
            this.baltie8 = new Baltie(Color.FromArgb(0x00, 0xDA, 0xFF));
            this.BaltieSpace.Add(this.baltie8);
        }

        private void MainAnimationThread() {
            Panel.SkyBox = new XSkyBox(new XBoxTextures(typeof(XSkyBox), "RENSANIA.Images.SkyBox.jpg"));
            Panel.ViewportController.AnimateRelative(XViewportMouseControllerState.CreateDgr(new Vector3(19.25f, 32.25f, 40), 80.5f, 239, 17), 1);
            baltie0.Show();
            // Building runs at speed 10. Racing uses the 3 to 8 range that rychlost sets.
            baltie0.Speed = 10;
            // The order matters. Each BezeckaDraha ends on its start cell facing its start
            // heading. otocka then sidesteps to the left, which is outside a loop made of right
            // turns, so each next, larger rectangle surrounds the last. For example, track 1 walks
            // 45+6+45+6 = 102 steps and track 2 walks 47+8+47+8 = 110.
            BezeckaDraha1();
            otocka();
            BezeckaDraha2();
            otocka();
            BezeckaDraha3();
            otocka();
            BezeckaDraha4();
            otocka();
            BezeckaDraha5();
            otocka();
            BezeckaDraha6();
            // Leaves the outer track with 10 and then 9 steps, then replaces the cube in front
            // with the 93 file.
            baltie0.TurnRight();
            baltie0.Go(10);
            baltie0.TurnLeft();
            baltie0.Go(9);
            baltie0.TurnRight();
            baltie0.UnconjureFrontCube();
            baltie0.Conjure("MELMEREN.93.sgpm");
            // Five more replacements, each one step forward and 8 steps sideways, give six marked
            // cells in all. The spacing of 8 matches the steps of 8 in the third SetPosition
            // coordinate below (3, 11, 19, 27, 35, 43).
            for (int i = 0, _to = 5 - 1; i <= _to; i++) {
                baltie0.Go();
                baltie0.TurnLeft();
                for (int j = 0, _to1 = 8 - 1; j <= _to1; j++) {
                    baltie0.Go();
                }
                baltie0.TurnRight();
                baltie0.UnconjureFrontCube();
                baltie0.Conjure("MELMEREN.93.sgpm");
            }
            baltie0.Conjure("MELMEREN.28.sgpm");
            // This speed is overwritten on baltie0's first race step, because rychlost sets Speed
            // before every Go.
            baltie0.Speed = 9;
            // Start cells step by 1 in the first coordinate and by 8 in the third. baltie0 takes
            // the last cell, (11,0,43), next to the (12,0,44) cell where Finish starts.
            baltie1.Show();
            baltie1.SetPosition(6, 0, 3);
            baltie2.Show();
            baltie2.SetPosition(7, 0, 11);
            baltie3.Show();
            baltie3.SetPosition(8, 0, 19);
            baltie4.Show();
            baltie4.SetPosition(9, 0, 27);
            baltie6.Show();
            baltie6.SetPosition(10, 0, 35);
            baltie0.Show();
            baltie0.SetPosition(11, 0, 43);
            baltie0.TurnLeft();
            Finish();
            BaltieSpace.AudioTable.AddAudio("Olympiada.wav");
            // The audio is added and this wait completes before any runner thread is started.
            Panel.WaitForKey(81.5, false);
            (new XAnimationThread(new XThreadStart(this._AnimationThread5))).Start();
            (new XAnimationThread(new XThreadStart(this._AnimationThread6))).Start();
            (new XAnimationThread(new XThreadStart(this._AnimationThread7))).Start();
            (new XAnimationThread(new XThreadStart(this._AnimationThread8))).Start();
            (new XAnimationThread(new XThreadStart(this._AnimationThread9))).Start();
            (new XAnimationThread(new XThreadStart(this._AnimationThread10))).Start();
            // Nothing here joins the runner threads, so the heading below is added without regard
            // to how far the race has progressed.
            Panel.WaitForKey(120);
            Panel.TextArea2D.AddText("Výsledky pretekov:", new Font("Comic Sans MS", 24, FontStyle.Bold), Color.White, 200, 50);
            Panel.WaitForKey(-1, false);
        }

        /// <summary>
        /// Each _AnimationThread method adapts one lane routine to the XThreadStart signature and
        /// ignores thisThread.
        /// </summary>
        private void _AnimationThread5(IXThread thisThread) {
            this.BezeckaDrahaCerveny();
        }

        private void _AnimationThread6(IXThread thisThread) {
            this.BezeckaDrahaFialový();
        }

        private void _AnimationThread7(IXThread thisThread) {
            this.BezeckaDrahaZlty();
        }

        private void _AnimationThread8(IXThread thisThread) {
            this.BezeckaDrahaZeleny();
        }

        private void _AnimationThread9(IXThread thisThread) {
            this.BezeckaDrahaHnedy();
        }

        private void _AnimationThread10(IXThread thisThread) {
            this.BezeckaDrahaRuzovy();
        }

        /// <summary>
        /// Lays one closed rectangle. Each of the two passes conjures the 92 file 44 times, then
        /// the 113 file once, stepping after each Conjure. It turns right, does 5 + 1 more on the
        /// short side, and turns right again. Four right turns bring the figure back to its start
        /// cell and heading.
        /// </summary>
        private void BezeckaDraha1() {
            for (int A = 0, _to = 2 - 1; A <= _to; A++) {
                for (int B = 0, _to1 = 44 - 1; B <= _to1; B++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
                for (int C = 0, _to2 = 5 - 1; C <= _to2; C++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
        }

        /// <summary>
        /// Same shape as BezeckaDraha1 with counts 46 and 7: 47+8 steps per pass, 110 in all.
        /// </summary>
        private void BezeckaDraha2() {
            for (int A = 0, _to = 2 - 1; A <= _to; A++) {
                for (int B = 0, _to1 = 46 - 1; B <= _to1; B++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
                for (int C = 0, _to2 = 7 - 1; C <= _to2; C++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
        }

        /// <summary>
        /// Counts 48 and 9: 49+10 steps per pass, 118 in all.
        /// </summary>
        private void BezeckaDraha3() {
            for (int A = 0, _to = 2 - 1; A <= _to; A++) {
                for (int B = 0, _to1 = 48 - 1; B <= _to1; B++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
                for (int C = 0, _to2 = 9 - 1; C <= _to2; C++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
        }

        /// <summary>
        /// Counts 50 and 11: 51+12 steps per pass, 126 in all.
        /// </summary>
        private void BezeckaDraha4() {
            for (int A = 0, _to = 2 - 1; A <= _to; A++) {
                for (int B = 0, _to1 = 50 - 1; B <= _to1; B++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
                for (int C = 0, _to2 = 11 - 1; C <= _to2; C++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
        }

        /// <summary>
        /// Counts 52 and 13: 53+14 steps per pass, 134 in all.
        /// </summary>
        private void BezeckaDraha5() {
            for (int A = 0, _to = 2 - 1; A <= _to; A++) {
                for (int B = 0, _to1 = 52 - 1; B <= _to1; B++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
                for (int C = 0, _to2 = 13 - 1; C <= _to2; C++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
        }

        /// <summary>
        /// Counts 54 and 15: 55+16 steps per pass, 142 in all. This is the outermost track, and no
        /// otocka follows it.
        /// </summary>
        private void BezeckaDraha6() {
            for (int A = 0, _to = 2 - 1; A <= _to; A++) {
                for (int B = 0, _to1 = 54 - 1; B <= _to1; B++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
                for (int C = 0, _to2 = 15 - 1; C <= _to2; C++) {
                    baltie0.Conjure("MELMEREN.92.sgpm");
                    baltie0.Go();
                }
                baltie0.Conjure("MELMEREN.113.sgpm");
                baltie0.Go();
                baltie0.TurnRight();
            }
        }

        /// <summary>
        /// Inner lane, 42 + 2×(6+45) = 144 steps, the same total as every other lane routine.
        /// Turning left, the net travel along the start heading is 42 − 45 + 45 = 42. The other
        /// lanes give 34, 26, 18, 10 and 2, which is 8 less per lane, while their start cells grow
        /// by 8 in the third coordinate.
        /// </summary>
        private void BezeckaDrahaCerveny() {
            for (int i = 0, _to = 42 - 1; i <= _to; i++) {
                rychlost(this.baltie1);
            }
            this.baltie1.TurnLeft();
            for (int i = 0, _to11 = 2 - 1; i <= _to11; i++) {
                for (int j = 0, _to2 = 6 - 1; j <= _to2; j++) {
                    rychlost(this.baltie1);
                }
                this.baltie1.TurnLeft();
                for (int j = 0, _to3 = 45 - 1; j <= _to3; j++) {
                    rychlost(this.baltie1);
                }
                this.baltie1.TurnLeft();
            }
            // After the last step the speed drops to 5 and the figure makes ten TurnRight calls.
            this.baltie1.Speed = 5;
            for (int i = 0, _to4 = 10 - 1; i <= _to4; i++) {
                this.baltie1.TurnRight();
            }
            // The label is added only after this runner's last step. The order of AddText calls
            // across the six threads therefore follows the order in which the runners finish.
            this.Panel.TextArea2D.AddText("Červený Baltík", new Font("Tahoma", 15.75f, FontStyle.Bold), Color.Red);
        }

        /// <summary>
        /// Runs baltie0 for 7+16+55+16+50 = 144 steps. The net travel along the start heading is 7
        /// − 55 + 50 = 2. Each for loop with a bound of 1 − 1 runs exactly once.
        /// </summary>
        private void BezeckaDrahaFialový() {
            for (int i = 0, _to = 7 - 1; i <= _to; i++) {
                rychlost(this.baltie0);
            }
            this.baltie0.TurnLeft();
            for (int i = 0, _to12 = 1 - 1; i <= _to12; i++) {
                for (int j = 0, _to2 = 16 - 1; j <= _to2; j++) {
                    rychlost(this.baltie0);
                }
                this.baltie0.TurnLeft();
                for (int j = 0, _to3 = 55 - 1; j <= _to3; j++) {
                    rychlost(this.baltie0);
                }
                this.baltie0.TurnLeft();
            }
            for (int i = 0, _to13 = 1 - 1; i <= _to13; i++) {
                for (int j = 0, _to4 = 16 - 1; j <= _to4; j++) {
                    rychlost(this.baltie0);
                }
                this.baltie0.TurnLeft();
                for (int j = 0, _to5 = 50 - 1; j <= _to5; j++) {
                    rychlost(this.baltie0);
                }
                this.baltie0.TurnLeft();
            }
            this.baltie0.Speed = 5;
            for (int i = 0, _to6 = 10 - 1; i <= _to6; i++) {
                this.baltie0.TurnRight();
            }
            this.Panel.TextArea2D.AddText("Fialový Baltík", new Font("Tahoma", 15.75f, FontStyle.Bold), Color.FromArgb(128, 0, 255));
        }

        /// <summary>
        /// Run between tracks: Recede, then a sidestep made of left, Go and right. The sidestep
        /// restores the heading, so the next BezeckaDraha starts in the same direction as the last.
        /// </summary>
        private void otocka() {
            this.baltie0.Recede();
            this.baltie0.TurnLeft();
            this.baltie0.Go();
            this.baltie0.TurnRight();
        }

        /// <summary>
        /// 35+8+47+8+46 = 144 steps; net travel along the start heading 35 − 47 + 46 = 34.
        /// </summary>
        private void BezeckaDrahaZlty() {
            for (int i = 0, _to = 35 - 1; i <= _to; i++) {
                rychlost(this.baltie2);
            }
            this.baltie2.TurnLeft();
            for (int i = 0, _to14 = 1 - 1; i <= _to14; i++) {
                for (int j = 0, _to2 = 8 - 1; j <= _to2; j++) {
                    rychlost(this.baltie2);
                }
                this.baltie2.TurnLeft();
                for (int j = 0, _to3 = 47 - 1; j <= _to3; j++) {
                    rychlost(this.baltie2);
                }
                this.baltie2.TurnLeft();
            }
            for (int i = 0, _to15 = 1 - 1; i <= _to15; i++) {
                for (int j = 0, _to4 = 8 - 1; j <= _to4; j++) {
                    rychlost(this.baltie2);
                }
                this.baltie2.TurnLeft();
                for (int j = 0, _to5 = 46 - 1; j <= _to5; j++) {
                    rychlost(this.baltie2);
                }
                this.baltie2.TurnLeft();
            }
            this.baltie2.Speed = 5;
            for (int i = 0, _to6 = 10 - 1; i <= _to6; i++) {
                this.baltie2.TurnRight();
            }
            this.Panel.TextArea2D.AddText("Žltý Baltík", new Font("Tahoma", 15.75f, FontStyle.Bold), Color.Yellow);
        }

        /// <summary>
        /// 28+10+49+10+47 = 144 steps; net travel along the start heading 28 − 49 + 47 = 26.
        /// </summary>
        private void BezeckaDrahaZeleny() {
            for (int i = 0, _to = 28 - 1; i <= _to; i++) {
                rychlost(this.baltie3);
            }
            this.baltie3.TurnLeft();
            for (int i = 0, _to16 = 1 - 1; i <= _to16; i++) {
                for (int j = 0, _to2 = 10 - 1; j <= _to2; j++) {
                    rychlost(this.baltie3);
                }
                this.baltie3.TurnLeft();
                for (int j = 0, _to3 = 49 - 1; j <= _to3; j++) {
                    rychlost(this.baltie3);
                }
                this.baltie3.TurnLeft();
            }
            for (int i = 0, _to17 = 1 - 1; i <= _to17; i++) {
                for (int j = 0, _to4 = 10 - 1; j <= _to4; j++) {
                    rychlost(this.baltie3);
                }
                this.baltie3.TurnLeft();
                for (int j = 0, _to5 = 47 - 1; j <= _to5; j++) {
                    rychlost(this.baltie3);
                }
                this.baltie3.TurnLeft();
            }
            this.baltie3.Speed = 5;
            for (int i = 0, _to6 = 10 - 1; i <= _to6; i++) {
                this.baltie3.TurnRight();
            }
            this.Panel.TextArea2D.AddText("Zelený Baltík", new Font("Tahoma", 15.75f, FontStyle.Bold), Color.Black);
        }

        /// <summary>
        /// 21+12+51+12+48 = 144 steps; net travel along the start heading 21 − 51 + 48 = 18.
        /// </summary>
        private void BezeckaDrahaHnedy() {
            for (int i = 0, _to = 21 - 1; i <= _to; i++) {
                rychlost(this.baltie4);
            }
            this.baltie4.TurnLeft();
            for (int i = 0, _to18 = 1 - 1; i <= _to18; i++) {
                for (int j = 0, _to2 = 12 - 1; j <= _to2; j++) {
                    rychlost(this.baltie4);
                }
                this.baltie4.TurnLeft();
                for (int j = 0, _to3 = 51 - 1; j <= _to3; j++) {
                    rychlost(this.baltie4);
                }
                this.baltie4.TurnLeft();
            }
            for (int i = 0, _to19 = 1 - 1; i <= _to19; i++) {
                for (int j = 0, _to4 = 12 - 1; j <= _to4; j++) {
                    rychlost(this.baltie4);
                }
                this.baltie4.TurnLeft();
                for (int j = 0, _to5 = 48 - 1; j <= _to5; j++) {
                    rychlost(this.baltie4);
                }
                this.baltie4.TurnLeft();
            }
            this.baltie4.Speed = 5;
            for (int i = 0, _to6 = 10 - 1; i <= _to6; i++) {
                this.baltie4.TurnRight();
            }
            this.Panel.TextArea2D.AddText("Hnedý Baltík", new Font("Tahoma", 15.75f, FontStyle.Bold), Color.FromArgb(128, 64, 0));
        }

        /// <summary>
        /// 14+14+53+14+49 = 144 steps; net travel along the start heading 14 − 53 + 49 = 10.
        /// </summary>
        private void BezeckaDrahaRuzovy() {
            for (int i = 0, _to = 14 - 1; i <= _to; i++) {
                rychlost(this.baltie6);
            }
            this.baltie6.TurnLeft();
            for (int i = 0, _to20 = 1 - 1; i <= _to20; i++) {
                for (int j = 0, _to2 = 14 - 1; j <= _to2; j++) {
                    rychlost(this.baltie6);
                }
                this.baltie6.TurnLeft();
                for (int j = 0, _to3 = 53 - 1; j <= _to3; j++) {
                    rychlost(this.baltie6);
                }
                this.baltie6.TurnLeft();
            }
            for (int i = 0, _to21 = 1 - 1; i <= _to21; i++) {
                for (int j = 0, _to4 = 14 - 1; j <= _to4; j++) {
                    rychlost(this.baltie6);
                }
                this.baltie6.TurnLeft();
                for (int j = 0, _to5 = 49 - 1; j <= _to5; j++) {
                    rychlost(this.baltie6);
                }
                this.baltie6.TurnLeft();
            }
            this.baltie6.Speed = 5;
            for (int i = 0, _to6 = 10 - 1; i <= _to6; i++) {
                this.baltie6.TurnRight();
            }
            this.Panel.TextArea2D.AddText("Ružový Baltík", new Font("Tahoma", 15.75f, FontStyle.Bold), Color.FromArgb(255, 128, 255));
        }

        /// <summary>
        /// All six runner threads share this one instance through rychlost.
        /// </summary>
        protected static readonly Random RandomGenerator = new Random();

        /// <summary>
        /// Next(3, 9) excludes its upper bound, so every step gets a speed from 3 to 8. Every lane
        /// is 144 steps long, so the finishing order comes only from these draws and from thread
        /// timing. Show is called before each step.
        /// </summary>
        private void rychlost(Baltie baltie_0) {
            baltie_0.Show();
            baltie_0.Speed = RandomGenerator.Next(3, 9);
            baltie_0.Go();
        }

        /// <summary>
        /// Starts baltie8 at (12,0,44), takes one step and turns left. It then six times replaces
        /// the cube in front with the same 93 file used for the start markers and steps on, one
        /// cell per runner.
        /// </summary>
        private void Finish() {
            this.baltie8.Speed = 10;
            this.baltie8.SetPosition(12, 0, 44);
            this.baltie8.Show();
            this.baltie8.Go();
            this.baltie8.TurnLeft();
            for (int i = 0, _to = 6 - 1; i <= _to; i++) {
                this.baltie8.UnconjureFrontCube();
                this.baltie8.Conjure("MELMEREN.93.sgpm");
                baltie8.Go();
            }
            baltie8.Show();
        }
    }

}
