using System;
using System.Threading;
using System.Windows.Forms;
using MELMEREN.Baltie;
using MELMEREN.XSpace;
using MELMEREN.XUtility;

/////////////////////////////////////////////////////////////////////
// The MELMEREN Baltie BaltieProjectForm class; code for the default
// animation form
/////////////////////////////////////////////////////////////////////

namespace BaltieProject
{
  public class BaltieProjectForm : BaltieForm
  {
    //----------------
    // class constants
    //----------------

    protected static readonly System.Random RandomGenerator = new System.Random();

    //----------------
    // class variables
    //----------------

    int souradnice;
    Baltie baltie0;
    int souradnice2;

    //-------
    // static
    //-------

    /// <summary>
    /// the main entry point for the application.
    /// </summary>
    [System.Diagnostics.DebuggerHidden()]
    public static void Main()
    {
      Application.EnableVisualStyles();
      Application.DoEvents();
      Application.Run(new BaltieProjectForm());
    }

    //------
    // other
    //------

    // constructor
    public BaltieProjectForm()
    {
      InitializeInstance();
    }

    // animation thread
    [System.Diagnostics.DebuggerHidden()]
    protected override void Animation(MELMEREN.XUtility.IXThread thisThread)
    {
      // initialize animation
      InitializeBalties();
      foreach (Baltie baltie in BaltieSpace.Balties)
      {
        baltie.SetPosition(0, 0, 0); // place all balties at z = 0
        baltie.Direction = 0; // turn them to north (direction == 0)
      }

      // start your animation here
      if (System.Diagnostics.Debugger.IsAttached)
        MainAnimationThread();
      else
        try
        {
          MainAnimationThread();
        }
        catch (ThreadAbortException)
        {
        }
        catch (XThreadAbortException)
        {
        }
        catch (Exception e)
        {
          // Thread-abort exceptions are caught separately above so that a normal stop shows no
          // dialog; only other errors reach here.
          new MELMEREN.XRtlExceptionDialog().ShowDialog(e);
        }

      // the end
      XSpace.JoinAnimationThreads(); // join all threads (wait until they all end)
      // Runs only after JoinAnimationThreads returns, so the window closes once every animation
      // thread has ended.
      Application.Exit(); // close the application
    }

    // initial values and form style
    [System.Diagnostics.DebuggerHidden()]
    void InitializeInstance()
    {
      PrepareBaltieSprite();
      this.Text = "honička - MELMEREN Baltie 4 C#";
    }

    // sets the reference for the initial baltie in the space
    [System.Diagnostics.DebuggerHidden()]
    void InitializeBalties()
    {
      // Must run before the positioning loop and the main animation, since MainAnimationThread
      // calls Conjure through baltie0.
      baltie0 = Baltie;
    }

    // runs the main animation thread
    void MainAnimationThread()
    {
      // Both loops run 1 to 9 inclusive, so 81 placements in total. The outer counter fills the
      // third Conjure argument and the inner one the first, so each full inner pass covers one row
      // of nine cells before the next row starts.
      for(souradnice2 = 1; souradnice2 < 10; souradnice2++)
      {
        for(souradnice = 1; souradnice < 10; souradnice++)
        {
        baltie0.Conjure("MELMEREN.57.sgpm", souradnice, 0, souradnice2); 
        // Blocks the animation thread after every single placement, so the user must press a key
        // 81 times before the loops end and the window closes.
        Panel.WaitForKey();
        }
      }
      
    }
  }
}
