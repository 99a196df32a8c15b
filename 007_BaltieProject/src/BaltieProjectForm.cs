/*
 * Builds a Baltie scene with six figures and then animates them. Animation calls InitializeBalties
 * to fill the six fields, resets every figure in BaltieSpace to the origin facing direction 0, and
 * then runs MainAnimationThread. That method walks each figure to its starting cell one after
 * another and then starts six XAnimationThreads, one per figure, which run at the same time. Each
 * thread only touches its own figure, through its own stul routine. After a key press, the threads
 * are joined and the application exits.
 */
namespace BaltieProject
{
  using MELMEREN ;
  using MELMEREN.Baltie ;
  using MELMEREN.XSpace ;
  using MELMEREN.XUtility ;
  using System.Drawing ;
  using System.Windows.Forms ;
  public class BaltieProjectForm : BaltieForm
  { protected static readonly System.Random RandomGenerator = new System.Random() ;
    /// <summary>
    /// baltie0 is the form's own Baltie; baltie1 to baltie5 are created in InitializeBalties. All
    /// six are null until Animation runs, so no thread method may start before then.
    /// </summary>
    private Baltie baltie0 ;
    private Baltie baltie1 ;
    private Baltie baltie2 ;
    private Baltie baltie3 ;
    private Baltie baltie4 ;
    private Baltie baltie5 ;
    public BaltieProjectForm()
    { InitializeInstance() ;
    }

    [System.Diagnostics.DebuggerHidden]
    public static void Main()
    { Application.EnableVisualStyles() ;
      // Application.Run blocks until the message loop ends, which Animation triggers through
      // Application.Exit.
      Application.DoEvents() ;
      Application.Run(new BaltieProjectForm()) ;
    }

    [System.Diagnostics.DebuggerHidden]
    protected override void Animation(IXThread thisThread)
    { InitializeBalties() ;
      // The reset must come after InitializeBalties so the five added figures are placed too, not
      // just the form's own one.
      foreach (Baltie baltie in BaltieSpace.Balties)
      { baltie.SetPosition(0, 0, 0) ;
        baltie.Direction = 0 ;
      } // foreach
      // With a debugger attached, exceptions are left unhandled so the debugger breaks where they
      // are thrown. Otherwise, thread-abort exceptions are swallowed as a normal shutdown, and any
      // other exception is shown in a dialog.
      if (System.Diagnostics.Debugger.IsAttached)
        MainAnimationThread() ;
      else
      { try
        { MainAnimationThread() ;
        }
        catch (System.Threading.ThreadAbortException)
        { }
        catch (XThreadAbortException)
        { }
        catch (System.Exception exception)
        { XRtlExceptionDialog exceptionDialog = new XRtlExceptionDialog() ;
          exceptionDialog.ShowDialog(exception) ;
        }
      } // if (... else ...)
      // Waits on the started animation threads before exiting, so Exit does not run while figures
      // are still moving.
      XSpace.JoinAnimationThreads() ;
      System.Windows.Forms.Application.Exit() ;
    }

    [System.Diagnostics.DebuggerHidden]
    private void InitializeInstance()
    { PrepareBaltieSprite() ;
      Text = "jídelna - MELMEREN Baltie 4 C#" ;
    }
    [System.Diagnostics.DebuggerHidden]
    private void InitializeBalties()
    { baltie0 = Baltie ;
      baltie1 = new Baltie(Color.FromArgb(255, 36, 0)) ;
      BaltieSpace.Add(baltie1) ;
      baltie2 = new Baltie(Color.FromArgb(255, 255, 0)) ;
      BaltieSpace.Add(baltie2) ;
      baltie3 = new Baltie(Color.FromArgb(0, 170, 0)) ;
      BaltieSpace.Add(baltie3) ;
      baltie4 = new Baltie(Color.FromArgb(145, 36, 0)) ;
      BaltieSpace.Add(baltie4) ;
      baltie5 = new Baltie(Color.FromArgb(255, 255, 255)) ;
      BaltieSpace.Add(baltie5) ;
    }

    /// <summary>
    /// Runs on the animation thread, so each Show and move finishes before the next figure starts.
    /// The six threads start only once every figure stands in its starting cell, and WaitForKey
    /// keeps this method from returning until a key is pressed.
    /// </summary>
    private void MainAnimationThread()
    { baltie0.Show() ;
      // Turn left, four steps, right, one step, then two left turns: baltie0 ends one cell further
      // on and facing the opposite way from where it turned.
      baltie0.TurnLeft() ;
      for (int I1 = 0, I2 = 4 ; I1 < I2 ; I1++)
        baltie0.Go() ;
      baltie0.TurnRight() ;
      baltie0.Go() ;
      baltie0.TurnLeft() ;
      baltie0.TurnLeft() ;
      baltie1.Show() ;
      baltie1.TurnLeft() ;
      for (int I1 = 0, I2 = 4 ; I1 < I2 ; I1++)
        baltie1.Go() ;
      baltie1.TurnRight() ;
      baltie2.Show() ;
      baltie2.TurnRight() ;
      for (int I1 = 0, I2 = 4 ; I1 < I2 ; I1++)
        baltie2.Go() ;
      baltie2.TurnLeft() ;
      baltie2.Go() ;
      baltie2.TurnRight() ;
      baltie2.TurnRight() ;
      baltie5.Show() ;
      baltie5.TurnRight() ;
      for (int I1 = 0, I2 = 4 ; I1 < I2 ; I1++)
        baltie5.Go() ;
      baltie5.TurnLeft() ;
      baltie4.Show() ;
      // baltie4 steps back and then forward again without turning.
      baltie4.Recede() ;
      baltie4.Go() ;
      baltie3.Show() ;
      baltie3.TurnLeft() ;
      baltie3.TurnLeft() ;
      baltie3.Recede() ;
      // The threads start in this order but then run concurrently. There is no defined order
      // between their steps, only within each thread.
      new XAnimationThread(_AnimationThread13).Start() ;
      new XAnimationThread(_AnimationThread16).Start() ;
      new XAnimationThread(_AnimationThread21).Start() ;
      new XAnimationThread(_AnimationThread24).Start() ;
      new XAnimationThread(_AnimationThread27).Start() ;
      new XAnimationThread(_AnimationThread32).Start() ;
      Panel.WaitForKey() ;
    }

    /// <summary>
    /// baltie0 advances three cells with stulB0, then steps forward, sideways and turns twice left
    /// so it faces back. It then runs six rounds in the reverse direction along the neighbouring
    /// row. _AnimationThread21 and _AnimationThread32 follow the same pattern for their own
    /// figures.
    /// </summary>
    private void _AnimationThread13(IXThread thisThread)
    { for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)                   // 0   , 3   , 1
        stulB0() ;
      baltie0.Go() ;
      baltie0.TurnLeft() ;
      baltie0.Go() ;
      baltie0.TurnLeft() ;
      for (int I1 = 0, I2 = 6 ; I1 < I2 ; I1++)                   // 0   , 6   , 1
        stulB0() ;
    }

    /// <summary>
    /// This thread and _AnimationThread24 and _AnimationThread27 only do three rounds and then end.
    /// </summary>
    private void _AnimationThread16(IXThread thisThread)
    { for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)                   // 0   , 3   , 1
        stulB1() ;
    }

    private void _AnimationThread21(IXThread thisThread)
    { for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)                   // 0   , 3   , 1
        stulB2() ;
      baltie2.Go() ;
      baltie2.TurnLeft() ;
      baltie2.Go() ;
      baltie2.TurnLeft() ;
      for (int I1 = 0, I2 = 6 ; I1 < I2 ; I1++)                   // 0   , 6   , 1
        stulB2() ;
    }

    private void _AnimationThread24(IXThread thisThread)
    { for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)                   // 0   , 3   , 1
        stulB3() ;
    }

    private void _AnimationThread27(IXThread thisThread)
    { for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)                   // 0   , 3   , 1
        stulB4() ;
    }

    private void _AnimationThread32(IXThread thisThread)
    { for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)                   // 0   , 3   , 1
        stulB5() ;
      baltie5.Go() ;
      baltie5.TurnLeft() ;
      baltie5.Go() ;
      baltie5.TurnLeft() ;
      for (int I1 = 0, I2 = 6 ; I1 < I2 ; I1++)                   // 0   , 6   , 1
        stulB5() ;
    }

    /// <summary>
    /// One round of conjuring and moving. The turns are left, right, right, left, left, right,
    /// which cancel out, so the figure ends facing the same way. Traced from facing forward: one
    /// step left, one step forward, two steps right, one step left gives a net of exactly one cell
    /// forward. So n rounds move the figure n cells.
    /// </summary>
    private void stulB0()
    { baltie0.Conjure("MELMEREN.32.sgpm") ;
      baltie0.Conjure("MELMEREN.52.sgpm") ;
      baltie0.TurnLeft() ;
      baltie0.Go() ;
      baltie0.TurnRight() ;
      baltie0.Go() ;
      baltie0.TurnRight() ;
      baltie0.Conjure("MELMEREN.50.sgpm") ;
      baltie0.Conjure("MELMEREN.38.sgpm") ;
      baltie0.Conjure("MELMEREN.78.sgpm") ;
      baltie0.Go() ;
      baltie0.Go() ;
      baltie0.TurnLeft() ;
      baltie0.TurnLeft() ;
      baltie0.Conjure("MELMEREN.50.sgpm") ;
      baltie0.Conjure("MELMEREN.38.sgpm") ;
      baltie0.Conjure("MELMEREN.78.sgpm") ;
      baltie0.Go() ;
      baltie0.TurnRight() ;
    }

    /// <summary>
    /// Same moves and conjured names as stulB0; only the first conjured name differs. stulB2 to
    /// stulB5 repeat this routine for their own figures.
    /// </summary>
    private void stulB1()
    { baltie1.Conjure("MELMEREN.33.sgpm") ;
      baltie1.Conjure("MELMEREN.52.sgpm") ;
      baltie1.TurnLeft() ;
      baltie1.Go() ;
      baltie1.TurnRight() ;
      baltie1.Go() ;
      baltie1.TurnRight() ;
      baltie1.Conjure("MELMEREN.50.sgpm") ;
      baltie1.Conjure("MELMEREN.38.sgpm") ;
      baltie1.Conjure("MELMEREN.78.sgpm") ;
      baltie1.Go() ;
      baltie1.Go() ;
      baltie1.TurnLeft() ;
      baltie1.TurnLeft() ;
      baltie1.Conjure("MELMEREN.50.sgpm") ;
      baltie1.Conjure("MELMEREN.38.sgpm") ;
      baltie1.Conjure("MELMEREN.78.sgpm") ;
      baltie1.Go() ;
      baltie1.TurnRight() ;
    }

    private void stulB2()
    { baltie2.Conjure("MELMEREN.33.sgpm") ;
      baltie2.Conjure("MELMEREN.52.sgpm") ;
      baltie2.TurnLeft() ;
      baltie2.Go() ;
      baltie2.TurnRight() ;
      baltie2.Go() ;
      baltie2.TurnRight() ;
      baltie2.Conjure("MELMEREN.50.sgpm") ;
      baltie2.Conjure("MELMEREN.38.sgpm") ;
      baltie2.Conjure("MELMEREN.78.sgpm") ;
      baltie2.Go() ;
      baltie2.Go() ;
      baltie2.TurnLeft() ;
      baltie2.TurnLeft() ;
      baltie2.Conjure("MELMEREN.50.sgpm") ;
      baltie2.Conjure("MELMEREN.38.sgpm") ;
      baltie2.Conjure("MELMEREN.78.sgpm") ;
      baltie2.Go() ;
      baltie2.TurnRight() ;
    }

    private void stulB3()
    { baltie3.Conjure("MELMEREN.33.sgpm") ;
      baltie3.Conjure("MELMEREN.52.sgpm") ;
      baltie3.TurnLeft() ;
      baltie3.Go() ;
      baltie3.TurnRight() ;
      baltie3.Go() ;
      baltie3.TurnRight() ;
      baltie3.Conjure("MELMEREN.50.sgpm") ;
      baltie3.Conjure("MELMEREN.38.sgpm") ;
      baltie3.Conjure("MELMEREN.78.sgpm") ;
      baltie3.Go() ;
      baltie3.Go() ;
      baltie3.TurnLeft() ;
      baltie3.TurnLeft() ;
      baltie3.Conjure("MELMEREN.50.sgpm") ;
      baltie3.Conjure("MELMEREN.38.sgpm") ;
      baltie3.Conjure("MELMEREN.78.sgpm") ;
      baltie3.Go() ;
      baltie3.TurnRight() ;
    }

    private void stulB4()
    { baltie4.Conjure("MELMEREN.33.sgpm") ;
      baltie4.Conjure("MELMEREN.52.sgpm") ;
      baltie4.TurnLeft() ;
      baltie4.Go() ;
      baltie4.TurnRight() ;
      baltie4.Go() ;
      baltie4.TurnRight() ;
      baltie4.Conjure("MELMEREN.50.sgpm") ;
      baltie4.Conjure("MELMEREN.38.sgpm") ;
      baltie4.Conjure("MELMEREN.78.sgpm") ;
      baltie4.Go() ;
      baltie4.Go() ;
      baltie4.TurnLeft() ;
      baltie4.TurnLeft() ;
      baltie4.Conjure("MELMEREN.50.sgpm") ;
      baltie4.Conjure("MELMEREN.38.sgpm") ;
      baltie4.Conjure("MELMEREN.78.sgpm") ;
      baltie4.Go() ;
      baltie4.TurnRight() ;
    }

    private void stulB5()
    { baltie5.Conjure("MELMEREN.33.sgpm") ;
      baltie5.Conjure("MELMEREN.52.sgpm") ;
      baltie5.TurnLeft() ;
      baltie5.Go() ;
      baltie5.TurnRight() ;
      baltie5.Go() ;
      baltie5.TurnRight() ;
      baltie5.Conjure("MELMEREN.50.sgpm") ;
      baltie5.Conjure("MELMEREN.38.sgpm") ;
      baltie5.Conjure("MELMEREN.78.sgpm") ;
      baltie5.Go() ;
      baltie5.Go() ;
      baltie5.TurnLeft() ;
      baltie5.TurnLeft() ;
      baltie5.Conjure("MELMEREN.50.sgpm") ;
      baltie5.Conjure("MELMEREN.38.sgpm") ;
      baltie5.Conjure("MELMEREN.78.sgpm") ;
      baltie5.Go() ;
      baltie5.TurnRight() ;
    }
  }
}
