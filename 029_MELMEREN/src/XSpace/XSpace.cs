/*
 * Static hub of a Direct3D engine. XSpace keeps one XScreen per display adapter, a list of
 * registered XWorld objects and a list of XAnimationThread objects. It runs a render thread that,
 * on each pass, processes input, wakes WaitForNextFrame callers, animates every world and renders
 * every screen. Start, stop, pause and teardown control that thread, the shared timer and the
 * worlds' timers. It also loads textures, meshes, animation meshes and fonts for the default
 * screen's device, caching them in pools so repeated requests return the same object, and private
 * nested loaders turn OBJ text and 3DS binary chunks into XMaterialMesh objects. A screen is built
 * lazily for an adapter; the first one triggers Create, which builds the render thread and hooks
 * application exit to Dispose, the teardown path for threads, worlds, screens and pools.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.VisualC;
using System.Runtime.InteropServices;

using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
    // Class XSpace
    public sealed class XSpace
    {
        // Fields
        private const int mipMapMinSize = 4;
        /// <summary>
        /// Set by Create and cleared at the end of Dispose. While it is true, further Create calls
        /// do nothing, so the render thread and the ApplicationExit handler are set up only once
        /// per create and dispose cycle.
        /// </summary>
        private static bool created;
        /// <summary>
        /// Guards the disposed flag, so concurrent Dispose calls, such as one from ApplicationExit
        /// and one from user code, run the teardown only once.
        /// </summary>
        private static object SyncDispose = new object();
        /// <summary>
        /// Once true it is never reset, so every Dispose call after the first returns without doing
        /// anything, even if Create runs again later.
        /// </summary>
        private static bool disposed;
        /// <summary>
        /// Number of screens currently held in the screens list. GetScreen increments it when it
        /// builds a screen and Unregister decrements it; the step from 0 to 1 calls Create.
        /// </summary>
        internal static int adapterCount = 0;
        /// <summary>
        /// Indexed by adapter ordinal (AdapterInformation.Adapter). A slot is null until GetScreen
        /// builds a screen for that adapter, and again after Unregister clears it. The list object
        /// is also the lock for every access to it.
        /// </summary>
        internal static List<XScreen> screens;
        /// <summary>
        /// Lazily set to the screen for adapter 0 by DefaultScreen and cleared by Unregister when
        /// that screen is unregistered; guarded by defaultScreenSyncRoot.
        /// </summary>
        private static XScreen defaultScreen;
        private static readonly object defaultScreenSyncRoot = new object();
        /// <summary>
        /// Worlds that the render thread animates on each pass. The list object doubles as the lock
        /// returned by WorldsSyncRoot.
        /// </summary>
        internal static List<XWorld> worlds = new List<XWorld>();
        /// <summary>
        /// Serializes Start, Stop, StartAll, ResumeAll, SuspendAll, BeginPause and EndPause, so the
        /// timer and the thread states change together.
        /// </summary>
        private static readonly object startStopSync = new object();
        /// <summary>
        /// Monitor on which WaitForNextFrame callers block; RenderThread pulses all waiters once
        /// per loop pass.
        /// </summary>
        private static object nextFrameMonitor = new object();
        /// <summary>
        /// Registered animation threads. The list is also the monitor for threadToAnimationThread
        /// lookups and for JoinAnimationThreads, which Remove wakes with PulseAll.
        /// </summary>
        internal static List<XAnimationThread> animationThreads = new List<XAnimationThread>();
        /// <summary>
        /// Maps a System.Threading.Thread to the XAnimationThread that wraps it, so static code can
        /// find the wrapper for Thread.CurrentThread. Add and Remove keep it in step with
        /// animationThreads.
        /// </summary>
        internal static Hashtable threadToAnimationThread = new Hashtable();
        private static IXMaterialManager materialManager = XDefaultMaterialManager.Instance;
        /// <summary>
        /// Shared timer that Start runs and Stop halts; Dispose stops it if it is running.
        /// </summary>
        private static XTimer timer = new XTimer();
        /// <summary>
        /// Set to 1 or 2 by RenderThread when a visibility test is due, and reset to 0 once the
        /// screens have rendered that frame; 0 means no test on this frame.
        /// </summary>
        internal static int visibilityTestLevel;
        private static bool enableAnimation = true;
        private static bool enableVisibilityTest = true;
        /// <summary>
        /// Defaults to true only on single-processor machines. On those, StallThread's
        /// SwitchToThread call gives other ready threads a turn between frames.
        /// </summary>
        private static bool enableThreadStall = Environment.ProcessorCount == 1;
        /// <summary>
        /// Handshake object created for each error. RenderThread waits on it until
        /// __RenderThreadException, running on the UI thread, has shown its dialog and pulsed it.
        /// </summary>
        private static object dialogClosed;
        /// <summary>
        /// If set, it receives every non-abort exception that ends the render thread, instead of
        /// the trace and dialog path.
        /// </summary>
        public static ThreadExceptionEventHandler RenderThreadException;
        /// <summary>
        /// Frame rate of the last rendered frame, written by the render thread and read through
        /// CurrentFrameRate.
        /// </summary>
        private static int frameRate;
        /// <summary>
        /// Built by Create and cleared by Dispose; Start resumes it and Stop suspends it, but only
        /// once it has been started.
        /// </summary>
        private static XAnimationThread renderThread;
        /// <summary>
        /// Backs CreateEmptyTextureIfNoMemory; on by default.
        /// </summary>
        private static bool createEmptyTextureIfNoMemory = true;
        /// <summary>
        /// Nesting count for BeginPause and EndPause; IsPaused reports whether it is above zero.
        /// </summary>
        private static int pauseCount = 0;
        /// <summary>
        /// Held around texture, mesh and animation mesh loading and around SaveTexture, so only one
        /// load or save runs at a time.
        /// </summary>
        private static object loadLock = new object();
        /// <summary>
        /// Cache from (resource location, color key) to the loaded texture; ClearTexturePool
        /// empties it.
        /// </summary>
        private static XObjectPool<XPooledTextureKey, Texture> texturePool = new XObjectPool<XPooledTextureKey, Texture>();
        /// <summary>
        /// Holds the same entries as texturePool, but ClearTexturePool and ClearPools do not empty
        /// it. That lets GetTextureResourceLocation still map a texture back to its source after
        /// the main pool is cleared.
        /// </summary>
        private static XObjectPool<XPooledTextureKey, Texture> texturePoolPersist = new XObjectPool<XPooledTextureKey, Texture>();
        /// <summary>
        /// Caches one XMaterialMesh per resource location for CreateMesh.
        /// </summary>
        private static XObjectPool<IXResourceLocation, XMaterialMesh> meshPool = new XObjectPool<IXResourceLocation, XMaterialMesh>();
        /// <summary>
        /// Caches one XAnimationMesh per resource location for CreateAnimationMesh.
        /// </summary>
        private static XObjectPool<IXResourceLocation, XAnimationMesh> animMeshPool = new XObjectPool<IXResourceLocation, XAnimationMesh>();
        /// <summary>
        /// Maps a System.Drawing.Font to the Direct3D font built from it on the default device; an
        /// entry is recreated when its device font is found disposed.
        /// </summary>
        private static Hashtable fontPool = new Hashtable();
        /// <summary>
        /// Maps each Device to the list of disposable objects registered for it, which
        /// DisposeDeviceObjects disposes as a group.
        /// </summary>
        private static Hashtable commonPool = new Hashtable();

        /// <summary>
        /// Win32 SwitchToThread yields the rest of the time slice to another thread that is ready
        /// to run on the current processor, if there is one.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SwitchToThread", ExactSpelling = true)]
        private static extern void SwitchToThread();

        // Constructors
        private XSpace()
        {
        }

        /// <summary>
        /// Sizes screens to the number of adapters Direct3D reports and fills it with nulls, so
        /// GetScreen can index it directly by adapter ordinal without growing the list.
        /// </summary>
        static XSpace()
        {
            int count = Manager.Adapters.Count;
            screens = new List<XScreen>(count);
            for (int index = 0; index < count; index++)
            {
                screens.Add(null);
            }
        }

        // Methods
        internal static VertexBuffer CreateVertexBuffer(XScreen screen, Type vertexType, int count, VertexFormats formats, Pool pool)
        {
            // Creates a vertex buffer on the screen's device using the screen's VertexBufferUsage;
            // count is the number of vertexType elements and must be positive. Any failure in the
            // constructor is reported as nonfatal, the requested parameters go to the trace, and
            // the exception is rethrown.
            if (screen == null)
            {
                throw new ArgumentNullException("screen");
            }
            screen.CheckDevicePrepared();
            if (vertexType == null)
            {
                throw new ArgumentNullException("vertexType");
            }
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException("count", count, string.Empty);
            }
            try
            {
                return new VertexBuffer(vertexType, count, screen.Device, screen.VertexBufferUsage, formats, pool);
            }
            catch (Exception exception)
            {
                // The bare throw at the end of this block rethrows the original Direct3D exception
                // with its stack. The log keeps the requested type, count, usage, format and pool
                // for diagnosis.
                ErrorReportingLogger.ReportNonfatalException(exception);
                Trace.WriteLine("Cannot create a vertex buffer:");
                Trace.Indent();
                Trace.WriteLine(string.Format("VertexType = {0}", vertexType));
                Trace.WriteLine(string.Format("Count = {0}", count));
                Trace.WriteLine(string.Format("Usage = {0}", screen.VertexBufferUsage));
                Trace.WriteLine(string.Format("Formats = {0}", formats));
                Trace.WriteLine(string.Format("Pool = {0}", pool));
                Trace.Unindent();
                throw;
            }
        }

        /// <summary>
        /// Index buffer counterpart of CreateVertexBuffer. indexType selects the element type and
        /// count the number of indices; failures are logged with their parameters and rethrown
        /// unchanged.
        /// </summary>
        internal static IndexBuffer CreateIndexBuffer(XScreen screen, Type indexType, int count, Pool pool)
        {
            if (screen == null)
            {
                throw new ArgumentNullException("screen");
            }
            screen.CheckDevicePrepared();
            if (indexType == null)
            {
                throw new ArgumentNullException("indexType");
            }
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException("count", count, string.Empty);
            }
            try
            {
                return new IndexBuffer(indexType, count, screen.Device, screen.IndexBufferUsage, pool);
            }
            catch (Exception exception)
            {
                ErrorReportingLogger.ReportNonfatalException(exception);
                Trace.WriteLine("Cannot create an index buffer:");
                Trace.Indent();
                Trace.WriteLine(string.Format("IndexType = {0}", indexType));
                Trace.WriteLine(string.Format("Count = {0}", count));
                Trace.WriteLine(string.Format("Usage = {0}", screen.IndexBufferUsage));
                Trace.WriteLine(string.Format("Pool = {0}", pool));
                Trace.Unindent();
                throw;
            }
        }

        /// <summary>
        /// Setup guarded by the type lock that runs only while created is false. It registers
        /// Dispose for Application.ApplicationExit and builds the named render thread around
        /// RenderThread. The thread object is only constructed here, not started.
        /// </summary>
        internal static void Create()
        {
            lock (typeof(XSpace))
            {
                if (!created)
                {
                    // With this hook, Dispose runs when the Windows Forms application exits, even
                    // if the program never calls it itself.
                    System.Windows.Forms.Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
                    renderThread = new XAnimationThread(new XThreadStart(RenderThread));
                    renderThread.Name = "XSpace Rendering Thread";
                    created = true;
                }
            }
        }

        /// <summary>
        /// Runs the teardown once. It stops the shared timer, aborts all animation threads rudely,
        /// and then, under the type lock, clears renderThread, runs the world and screen disposal
        /// loops, empties the worlds list, clears the pools and resets created. Audio is shut down
        /// last. The disposed flag is set first, so a nested or concurrent call returns
        /// immediately.
        /// </summary>
        public static void Dispose()
        {
            lock (SyncDispose)
            {
                if (!disposed)
                {
                    disposed = true;
                    if (timer != null && timer.IsRunning)
                    {
                        timer.Stop();
                    }
                    // Threads are aborted before any world or screen is touched. With true,
                    // AbortAllAnimationThreads skips the cooperative 150 ms wait and goes straight
                    // to Thread.Abort.
                    AbortAllAnimationThreads(true);
                    lock (typeof(XSpace))
                    {
                        // Clearing renderThread makes IsCurrentThreadRenderThread return false and
                        // makes Start and Stop skip the thread. Because created is reset below, a
                        // later Create builds a fresh thread.
                        renderThread = null;
                        lock (worlds)
                        {
                            int index = 0;
                            while (index < worlds.Count)
                            {
                                XWorld world = worlds[index];
                                if (world != null)
                                {
                                    world.Dispose();
                                }
                            }
                        }
                        worlds.Clear();
                        lock (screens)
                        {
                            for (int index = 0; index < screens.Count; index++)
                            {
                                XScreen screen = screens[index];
                                if (screen != null)
                                {
                                    screen.Dispose();
                                }
                            }
                        }
                        // Only the mesh and texture pools are cleared here; fonts, registered
                        // device objects and texturePoolPersist keep their entries.
                        ClearPools();
                        created = false;
                    }
                    // Audio shutdown runs outside the type lock, after the graphics teardown.
                    MELMEREN.DirectX.DirectMusic.Audio.ShutDown();
                }
            }
        }

        /// <summary>
        /// Calls GetScreen for each adapter Direct3D lists, so any missing screens are created,
        /// then returns a copy of the list taken under the same lock; later changes to the list do
        /// not affect the array.
        /// </summary>
        public static XScreen[] Screens
        {
            get
            {
                lock (screens)
                {
                    for (int index = 0; index < Manager.Adapters.Count; index++)
                    {
                        GetScreen(Manager.Adapters[index]);
                    }
                    return screens.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the cached screen for the adapter's ordinal, creating and storing it on the
        /// first request. Building the first screen (adapterCount going from 0 to 1) also calls
        /// Create, so the render thread object exists as soon as any screen does. An ordinal
        /// outside the list's range makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XScreen GetScreen(AdapterInformation adapter)
        {
            if (adapter == null)
            {
                throw new ArgumentNullException("adapter");
            }
            lock (screens)
            {
                XScreen screen = screens[adapter.Adapter];
                if (screen == null)
                {
                    screen = new XScreen(adapter);
                    screens[adapter.Adapter] = screen;
                    adapterCount++;
                    if (adapterCount == 1)
                    {
                        Create();
                    }
                }
                return screen;
            }
        }

        /// <summary>
        /// Picks the adapter that drives the monitor Screen.FromControl returns for the control and
        /// returns its XScreen. It falls back to adapter 0 when XAdapter.FromScreen finds no
        /// matching adapter.
        /// </summary>
        public static XScreen GetScreen(Control control)
        {
            lock (typeof(XSpace))
            {
                AdapterInformation adapter = XAdapter.FromScreen(System.Windows.Forms.Screen.FromControl(control));
                if (adapter == null)
                {
                    adapter = Manager.Adapters[0];
                }
                return GetScreen(adapter);
            }
        }

        /// <summary>
        /// Called when a screen is unregistered. It empties the screen's adapter slot, so the next
        /// GetScreen for that adapter builds a new screen; it forgets the screen as the default;
        /// and it lowers adapterCount. It takes the default-screen lock before screens, the same
        /// order DefaultScreen uses when it calls GetScreen.
        /// </summary>
        internal static void Unregister(XScreen screen)
        {
            lock (DefaultScreenSyncRoot)
            {
                lock (screens)
                {
                    screens[screen.adapter.Adapter] = null;
                    if (screen == defaultScreen)
                    {
                        defaultScreen = null;
                    }
                    adapterCount--;
                }
            }
        }

        /// <summary>
        /// Exposes the lock that DefaultScreen and Unregister take, so outside code can keep the
        /// default screen from changing across several calls.
        /// </summary>
        public static object DefaultScreenSyncRoot
        {
            get
            {
                return defaultScreenSyncRoot;
            }
        }

        /// <summary>
        /// Returns the screen for adapter 0, creating it through GetScreen on first use or after
        /// Unregister has cleared it. Reading the property can therefore build a screen and, for
        /// the first screen, run Create.
        /// </summary>
        public static XScreen DefaultScreen
        {
            get
            {
                lock (DefaultScreenSyncRoot)
                {
                    if (defaultScreen == null)
                    {
                        defaultScreen = GetScreen(Manager.Adapters[0]);
                    }
                    return defaultScreen;
                }
            }
        }

        /// <summary>
        /// Registers a world for animation by the render thread; adding the same world twice throws
        /// ArgumentException with a localized message.
        /// </summary>
        public static void Add(XWorld value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (worlds)
            {
                if (worlds.Contains(value))
                {
                    throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpace.WorldAlreadyInSpace"), "value");
                }
                worlds.Add(value);
            }
        }

        /// <summary>
        /// Unregisters a world; removing one that is not registered throws ArgumentException
        /// instead of being ignored.
        /// </summary>
        public static void Remove(XWorld value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (worlds)
            {
                if (!worlds.Contains(value))
                {
                    throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpace.WorldNotInSpace"), "value");
                }
                worlds.Remove(value);
            }
        }

        /// <summary>
        /// Returns the worlds list itself as the lock object. Outside code that locks it excludes
        /// Add, Remove, Worlds and the render thread's per-world lookup.
        /// </summary>
        public static object WorldsSyncRoot
        {
            get
            {
                return worlds;
            }
        }

        /// <summary>
        /// The lock taken by every start, stop, pause and resume method; holding it from outside
        /// keeps the running state from changing.
        /// </summary>
        public static object StartStopSync
        {
            get
            {
                return startStopSync;
            }
        }

        /// <summary>
        /// Membership test under the worlds lock; a null argument throws instead of returning
        /// false.
        /// </summary>
        public static bool Contains(XWorld value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (worlds)
            {
                return worlds.Contains(value);
            }
        }

        /// <summary>
        /// Returns a copy; later Add or Remove calls do not change the returned array.
        /// </summary>
        public static XWorld[] Worlds
        {
            get
            {
                lock (worlds)
                {
                    return worlds.ToArray();
                }
            }
        }

        /// <summary>
        /// Shared first step of the WaitForNextFrame overloads. Thread.Sleep(0) gives up the rest
        /// of the time slice, then CheckAbort lets a pending abort for the calling animation thread
        /// surface before the caller blocks.
        /// </summary>
        private static void __WaitForNextFrame0()
        {
            Thread.Sleep(0);
            CheckAbort();
        }

        /// <summary>
        /// Looks up the XAnimationThread that wraps the calling thread and asks it to check for an
        /// abort request. On a thread that was never registered it does nothing.
        /// </summary>
        public static void CheckAbort()
        {
            XAnimationThread thread = null;
            lock (animationThreads)
            {
                thread = (XAnimationThread)threadToAnimationThread[Thread.CurrentThread];
            }
            if (thread != null)
            {
                thread.CheckAbort();
            }
        }

        /// <summary>
        /// Blocks until RenderThread's next PulseAll on nextFrameMonitor, with no time limit, so
        /// the caller keeps waiting for as long as no render pass runs.
        /// </summary>
        public static void WaitForNextFrame()
        {
            __WaitForNextFrame0();
            lock (nextFrameMonitor)
            {
                // Monitor.Wait releases nextFrameMonitor while it waits, so RenderThread can enter
                // the lock to pulse. A pulse sent before this call is not remembered, so the
                // caller waits for the next one.
                Monitor.Wait(nextFrameMonitor);
            }
        }

        /// <summary>
        /// Same as the untimed overload, but it returns after millisecondsTimeout even without a
        /// pulse. The result of Monitor.Wait is discarded, so the caller cannot tell a frame from a
        /// timeout; -1 waits without limit.
        /// </summary>
        public static void WaitForNextFrame(int millisecondsTimeout)
        {
            __WaitForNextFrame0();
            lock (nextFrameMonitor)
            {
                Monitor.Wait(nextFrameMonitor, millisecondsTimeout);
            }
        }

        /// <summary>
        /// TimeSpan form of the timed wait, with the same yield and abort check first.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void WaitForNextFrame(TimeSpan timeout)
        {
            __WaitForNextFrame0();
            lock (nextFrameMonitor)
            {
                Monitor.Wait(nextFrameMonitor, timeout);
            }
        }

        /// <summary>
        /// Registers an animation thread under both its wrapper and its System.Threading.Thread.
        /// The Contains check rejects the same wrapper twice; Hashtable.Add would also throw
        /// ArgumentException for a second wrapper around the same Thread.
        /// </summary>
        internal static void Add(XAnimationThread value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (animationThreads)
            {
                if (animationThreads.Contains(value))
                {
                    throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpace.ThreadAlreadyInSpace"), "value");
                }
                threadToAnimationThread.Add(value.Thread, value);
                animationThreads.Add(value);
            }
        }

        /// <summary>
        /// Unregisters an animation thread and wakes every JoinAnimationThreads waiter so it can
        /// recount. Removing an unknown wrapper throws ArgumentException.
        /// </summary>
        internal static void Remove(XAnimationThread value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (animationThreads)
            {
                if (!animationThreads.Contains(value))
                {
                    throw new ArgumentException(RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpace.ThreadNotInSpace"), "value");
                }
                animationThreads.Remove(value);
                threadToAnimationThread.Remove(value.Thread);
                Monitor.PulseAll(animationThreads);
            }
        }

        /// <summary>
        /// Reading DefaultScreen builds the default screen if needed. Audio initialization is then
        /// queued on the thread pool, so the caller returns without waiting for it.
        /// </summary>
        public static void PreInitializeAudio()
        {
            if (DefaultScreen != null && !MELMEREN.DirectX.DirectMusic.Audio.IsInitialized)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(PreInitializeAudioAsync));
            }
        }

        /// <summary>
        /// Checks IsInitialized again on the pool thread, since audio may have been initialized
        /// between queuing and running. It passes the default screen's FakeForm to Initialize.
        /// </summary>
        private static void PreInitializeAudioAsync(object obj)
        {
            if (!MELMEREN.DirectX.DirectMusic.Audio.IsInitialized)
            {
                MELMEREN.DirectX.DirectMusic.Audio.Initialize(DefaultScreen.FakeForm);
            }
        }

        /// <summary>
        /// True when some registered animation thread exists other than the render thread and, if
        /// the caller is itself an animation thread, other than the caller. Example: called from an
        /// animation thread while the list holds that thread and the render thread, Count is 2 and
        /// the render thread is in the list, so the result is false. One more thread makes Count 3
        /// and the result true.
        /// </summary>
        public static bool AnimationThreadIsRunning
        {
            get
            {
                lock (animationThreads)
                {
                    if (threadToAnimationThread[Thread.CurrentThread] != null)
                    {
                        return animationThreads.Count > 2 || (animationThreads.Count == 2 && !animationThreads.Contains(renderThread));
                    }
                    return animationThreads.Count > 1 || (animationThreads.Count == 1 && animationThreads[0] != renderThread);
                }
            }
        }

        /// <summary>
        /// Waits until AnimationThreadIsRunning turns false, rechecking after each PulseAll from
        /// Remove. The lock is re-entrant, so the property can take it again inside the loop.
        /// Called from an animation thread, it does not wait for that thread itself.
        /// </summary>
        public static void JoinAnimationThreads()
        {
            lock (animationThreads)
            {
                while (AnimationThreadIsRunning)
                {
                    Monitor.Wait(animationThreads);
                }
            }
        }

        /// <summary>
        /// Cooperative form: each thread gets 150 ms to stop on its own before Thread.Abort is
        /// used.
        /// </summary>
        public static void AbortAllAnimationThreads()
        {
            AbortAllAnimationThreads(false);
        }

        /// <summary>
        /// Works in two phases. First, every registered thread that is alive, started and not the
        /// caller gets Abort(0), working on a snapshot so no lock is held while calling into the
        /// threads. Then the method loops until animationThreads is empty, each time taking the
        /// first entry. Dead, unstarted or calling threads are removed from the list. Live ones are
        /// aborted again, with a 150 ms cooperative wait unless rudeAbort is set, and then with
        /// Thread.Abort.
        /// </summary>
        public static void AbortAllAnimationThreads(bool rudeAbort)
        {
            XAnimationThread[] threads;
            lock (animationThreads)
            {
                threads = animationThreads.ToArray();
            }
            for (int index = 0; index < threads.Length; index++)
            {
                XAnimationThread thread = threads[index];
                Thread systemThread = thread.Thread;
                try
                {
                    // The calling thread is skipped, so a call from an animation thread does not
                    // abort itself; in the second phase it is removed from the list instead.
                    if (systemThread.IsAlive && thread.IsStarted && systemThread != Thread.CurrentThread)
                    {
                        thread.Abort(0);
                    }
                }
                catch (ThreadStateException exception)
                {
                    ErrorReportingLogger.ReportNonfatalException(exception);
                }
            }
            // The loop ends only when the list is empty, so each aborted thread is revisited on
            // later passes until it is no longer alive. At that point the first branch below
            // removes it.
            while (true)
            {
                XAnimationThread thread;
                Thread systemThread;
                lock (animationThreads)
                {
                    if (animationThreads.Count == 0)
                    {
                        break;
                    }
                    thread = animationThreads[0];
                    systemThread = thread.Thread;
                }
                if (!systemThread.IsAlive || !thread.IsStarted || systemThread == Thread.CurrentThread)
                {
                    lock (animationThreads)
                    {
                        if (animationThreads.Contains(thread))
                        {
                            // The Contains check, made under the lock, skips a wrapper that left
                            // the list after it was read above.
                            thread.Remove();
                        }
                    }
                    continue;
                }
                // When Abort(150) returns true, the loop moves on without Thread.Abort; the next
                // pass finds the thread either dead or still listed.
                if (!rudeAbort && thread.Abort(150))
                {
                    continue;
                }
                if (rudeAbort)
                {
                    try
                    {
                        try
                        {
                            // After a rude Thread.Abort, the loop sleeps 50 ms and continues. If
                            // that first Abort throws, the exception is swallowed and Abort is
                            // tried once more; a ThreadStateException from the second try is
                            // logged.
                            systemThread.Abort();
                            Thread.Sleep(50);
                            continue;
                        }
                        catch
                        {
                        }
                        systemThread.Abort();
                    }
                    catch (ThreadStateException exception)
                    {
                        ErrorReportingLogger.ReportNonfatalException(exception);
                    }
                }
                else
                {
                    // The cooperative wait failed, so the thread's name goes to the trace and
                    // Thread.Abort is used with the same retry pattern as the rude branch. The
                    // difference is that a first Abort that succeeds continues without sleeping.
                    string message = string.Format(CultureInfo.CurrentUICulture, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpace.ThreadAbortError"), new object[] { thread.Name });
                    Trace.WriteLine(message);
                    try
                    {
                        try
                        {
                            systemThread.Abort();
                            continue;
                        }
                        catch
                        {
                        }
                        systemThread.Abort();
                    }
                    catch (ThreadStateException exception)
                    {
                        ErrorReportingLogger.ReportNonfatalException(exception);
                    }
                }
                // Reached when the first Abort threw and the retry either returned or threw a
                // ThreadStateException. The 50 ms pause spaces out repeated attempts on the same
                // thread.
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Material manager shared by the loaders. Its AutoGenerateMipMap setting is the default
        /// for every texture overload that does not take autoMipMap.
        /// </summary>
        public static IXMaterialManager MaterialManager
        {
            get
            {
                return materialManager;
            }
        }

        /// <summary>
        /// When false, RenderThread skips XWorld.Animate but still renders the screens on every
        /// pass.
        /// </summary>
        public static bool EnableAnimationProcessing
        {
            get
            {
                return enableAnimation;
            }
            set
            {
                enableAnimation = value;
            }
        }

        /// <summary>
        /// When false, RenderThread does not schedule visibility tests.
        /// </summary>
        public static bool EnableVisibilityTest
        {
            get
            {
                return enableVisibilityTest;
            }
            set
            {
                enableVisibilityTest = value;
            }
        }

        /// <summary>
        /// Body of the render thread. Each pass checks for an abort, processes input events, wakes
        /// WaitForNextFrame callers, animates every world, requests a visibility test about once
        /// per visibilityInterval, renders every screen and records the frame rate. Abort
        /// exceptions pass through. Any other exception ends the loop and is reported, after which
        /// the method returns and no more frames are drawn.
        /// </summary>
        private static void RenderThread(IXThread thisThread)
        {
            try
            {
                // Interval between visibility tests: XTimer.ToCount converts 0.25 into the timer's
                // count units, and SystemTimeCountDifference results are compared against it.
                long visibilityInterval = XTimer.ToCount(0.25);
                int visibilityCounter = 0;
                long lastVisibilityTest = XTimer.SystemTimeCount;
                while (true)
                {
                    thisThread.CheckAbort();
                    XInput.ProcessInputEvents();
                    lock (nextFrameMonitor)
                    {
                        // Waiters are pulsed at the start of each pass, before that pass's
                        // animation and rendering.
                        Monitor.PulseAll(nextFrameMonitor);
                    }
                    StallThread();
                    long frameStart = XTimer.SystemTimeCount;
                    int index = 0;
                    if (enableAnimation)
                    {
                        while (true)
                        {
                            XWorld world;
                            // The lock is held only to read the count and one element, not across
                            // Animate, so worlds can be added or removed while animation runs.
                            lock (worlds)
                            {
                                if (index >= worlds.Count)
                                {
                                    break;
                                }
                                world = worlds[index];
                            }
                            world.Animate();
                            index++;
                        }
                    }
                    // A test is due when more than visibilityInterval counts have passed since the
                    // last test ended. Odd counter values request level 2 and even ones level 1,
                    // so the first due test uses 2, the next 1, then 2 again.
                    if (enableVisibilityTest && XTimer.SystemTimeCountDifference(lastVisibilityTest, frameStart) > visibilityInterval)
                    {
                        visibilityCounter++;
                        visibilityTestLevel = (visibilityCounter & 1) != 0 ? 2 : 1;
                    }
                    int renderedCount = 0;
                    index = 0;
                    while (true)
                    {
                        XScreen screen;
                        // Screens are read one slot at a time under the lock, like the worlds
                        // above; the null slots of adapters without a screen are skipped.
                        lock (screens)
                        {
                            if (index >= screens.Count)
                            {
                                break;
                            }
                            screen = screens[index];
                        }
                        if (screen != null)
                        {
                            // The counts returned by Render are summed over all screens; a total
                            // of 0 triggers the idle pause below.
                            renderedCount += screen.Render();
                        }
                        index++;
                    }
                    long frameEnd = XTimer.SystemTimeCount;
                    frameRate = (int)(1d / XTimer.ToDouble(frameEnd - frameStart));
                    // Resetting the level after rendering limits each request to one frame, and
                    // lastVisibilityTest starts the next interval from the end of that frame.
                    if (enableVisibilityTest && visibilityTestLevel > 0)
                    {
                        visibilityTestLevel = 0;
                        lastVisibilityTest = frameEnd;
                    }
                    // When nothing was rendered, the thread yields and sleeps 100 ms instead of
                    // looping at full speed.
                    if (renderedCount == 0)
                    {
                        StallThread();
                        Thread.Sleep(100);
                    }
                }
            }
            catch (XThreadAbortException)
            {
                // Abort exceptions are rethrown, so the thread ends through the normal abort path
                // instead of being reported as an error.
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // A subscriber takes over reporting completely; the dialog below is used only when
                // no handler is attached.
                if (RenderThreadException != null)
                {
                    RenderThreadException(typeof(XSpace), new ThreadExceptionEventArgs(exception));
                }
                else
                {
                    Trace.WriteLine(string.Format(CultureInfo.CurrentUICulture, "XSpace.RenderThread: Unhandled exception \"{0}\" {1}", new object[] { exception.Message, exception.StackTrace }));
                    if (DefaultScreen != null)
                    {
                        // The dialog is shown only if the default screen has a live invoke control
                        // whose handle exists, since BeginInvoke needs a created handle.
                        Control invokeControl = DefaultScreen.InvokeControl;
                        if (invokeControl != null && !invokeControl.IsDisposed && invokeControl.IsHandleCreated)
                        {
                            // A fresh lock object is created for each error, and the render thread
                            // blocks on it until __RenderThreadException pulses it. The null check
                            // skips waiting if the handler has already finished and cleared the
                            // field.
                            dialogClosed = new object();
                            invokeControl.BeginInvoke(new ThreadExceptionEventHandler(__RenderThreadException), new object[] { typeof(XSpace), new ThreadExceptionEventArgs(exception) });
                            if (dialogClosed != null)
                            {
                                lock (dialogClosed)
                                {
                                    Monitor.Wait(dialogClosed);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields to another ready thread when EnableThreadStall is on; otherwise it does nothing.
        /// </summary>
        private static void StallThread()
        {
            if (enableThreadStall)
            {
                SwitchToThread();
            }
        }

        /// <summary>
        /// Switches the SwitchToThread yield that RenderThread makes once per pass and again before
        /// its idle sleep.
        /// </summary>
        public static bool EnableThreadStall
        {
            get
            {
                return enableThreadStall;
            }
            set
            {
                enableThreadStall = value;
            }
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. It shows a modal XRtlExceptionDialog owned by
        /// the default screen's form when one exists, then pulses dialogClosed to release the
        /// waiting render thread and clears the field.
        /// </summary>
        private static void __RenderThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Control invokeControl = DefaultScreen.InvokeControl;
            if (DefaultScreen != null && DefaultScreen.Form != null)
            {
                using (XRtlExceptionDialog dialog = new XRtlExceptionDialog())
                {
                    dialog.ShowDialog(DefaultScreen.Form, e.Exception, true);
                }
            }
            // The pulse also happens when no dialog was shown; without it, the render thread would
            // stay blocked in Monitor.Wait.
            lock (dialogClosed)
            {
                Monitor.Pulse(dialogClosed);
            }
            dialogClosed = null;
        }

        /// <summary>
        /// Value from the most recent frame, not an average; it stays 0 until the first frame
        /// completes.
        /// </summary>
        public static int CurrentFrameRate
        {
            get
            {
                return frameRate;
            }
        }

        /// <summary>
        /// When true, a texture creation that fails with OutOfMemoryException or
        /// OutOfVideoMemoryException yields a 2 by 2 texture in the requested format instead of
        /// throwing; other failures are still rethrown.
        /// </summary>
        [DefaultValue(true)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static bool CreateEmptyTextureIfNoMemory
        {
            get
            {
                return createEmptyTextureIfNoMemory;
            }
            set
            {
                createEmptyTextureIfNoMemory = value;
            }
        }

        /// <summary>
        /// renderThread is copied to a local first, so Dispose clearing the field between the null
        /// check and the Thread access cannot cause a NullReferenceException.
        /// </summary>
        public static bool IsCurrentThreadRenderThread
        {
            get
            {
                XAnimationThread thread = renderThread;
                return thread != null && Thread.CurrentThread == thread.Thread;
            }
        }

        /// <summary>
        /// The shared timer behind Start and Stop; each world's own timer is handled separately by
        /// StartAll, ResumeAll and SuspendAll.
        /// </summary>
        public static XTimer Timer
        {
            get
            {
                return timer;
            }
        }

        /// <summary>
        /// Blocks until the shared timer is running, by delegating to XTimer.WaitForRunning.
        /// </summary>
        public static void WaitForRunning()
        {
            timer.WaitForRunning();
        }

        /// <summary>
        /// Reports only the shared timer's state; the render thread's suspension is not checked.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                return timer.IsRunning;
            }
        }

        /// <summary>
        /// Makes sure Create has run, resumes the render thread if it was started earlier, and
        /// starts the shared timer if it is stopped. It never calls Start on a render thread that
        /// has not been started.
        /// </summary>
        public static void Start()
        {
            lock (StartStopSync)
            {
                Create();
                if (renderThread != null && renderThread.IsStarted)
                {
                    renderThread.Resume();
                }
                lock (timer)
                {
                    if (!timer.IsRunning)
                    {
                        timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Stops the shared timer, then suspends the render thread with Suspend(-1). The timer has
        /// its own lock, which Start also takes when it checks and changes the timer.
        /// </summary>
        public static void Stop()
        {
            lock (StartStopSync)
            {
                lock (timer)
                {
                    if (timer.IsRunning)
                    {
                        timer.Stop();
                    }
                }
                if (renderThread != null && renderThread.IsStarted)
                {
                    renderThread.Suspend(-1);
                }
            }
        }

        /// <summary>
        /// Starts every world's timer, then XSpace itself, then each registered animation thread:
        /// threads that were never started are started and the rest resumed. The timers are running
        /// before any thread resumes.
        /// </summary>
        public static void StartAll()
        {
            lock (StartStopSync)
            {
                lock (worlds)
                {
                    for (int index = 0, count = worlds.Count; index < count; index++)
                    {
                        worlds[index].Timer.Start();
                    }
                }
                Start();
                lock (animationThreads)
                {
                    for (int index = 0, count = animationThreads.Count; index < count; index++)
                    {
                        XAnimationThread thread = animationThreads[index];
                        // Each wrapper is locked while its state is checked and changed, so the
                        // IsStarted result and the Start or Resume call that follows happen
                        // together for code that also locks the wrapper.
                        lock (thread)
                        {
                            if (!thread.IsStarted)
                            {
                                thread.Start();
                            }
                            else
                            {
                                thread.Resume();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same order as StartAll, but threads that were never started stay unstarted; only the
        /// started ones are resumed.
        /// </summary>
        public static void ResumeAll()
        {
            lock (StartStopSync)
            {
                lock (worlds)
                {
                    for (int index = 0, count = worlds.Count; index < count; index++)
                    {
                        worlds[index].Timer.Start();
                    }
                }
                Start();
                lock (animationThreads)
                {
                    for (int index = 0, count = animationThreads.Count; index < count; index++)
                    {
                        XAnimationThread thread = animationThreads[index];
                        lock (thread)
                        {
                            if (thread.IsStarted)
                            {
                                thread.Resume();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of StartAll. It suspends every started, unsuspended animation thread with a 500
        /// ms limit, writing the thread's name to the trace when Suspend returns false; then it
        /// stops XSpace, and finally every world's timer.
        /// </summary>
        public static void SuspendAll()
        {
            lock (StartStopSync)
            {
                lock (animationThreads)
                {
                    for (int index = 0, count = animationThreads.Count; index < count; index++)
                    {
                        XAnimationThread thread = animationThreads[index];
                        lock (thread)
                        {
                            if (thread.IsStarted && !thread.IsSuspended && !thread.Suspend(500))
                            {
                                string message = string.Format(CultureInfo.CurrentUICulture, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XSpace.ThreadSuspendError"), new object[] { thread.Name });
                                Trace.WriteLine(message);
                            }
                        }
                    }
                }
                Stop();
                lock (worlds)
                {
                    for (int index = 0, count = worlds.Count; index < count; index++)
                    {
                        worlds[index].Timer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Nested pause: Stop is called when the count was 0 or more before the increment. Example:
        /// two BeginPause calls take the count from 0 to 2 and call Stop twice. EndPause calls then
        /// take it to 1, still stopped, and to 0, which starts.
        /// </summary>
        public static void BeginPause()
        {
            lock (StartStopSync)
            {
                if (pauseCount++ >= 0)
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Decrements the count and calls Start once it is at or below 0. From 0, a call without a
        /// matching BeginPause leaves -1 and starts; a following BeginPause then sees -1, does not
        /// stop, and brings the count back to 0.
        /// </summary>
        public static void EndPause()
        {
            lock (StartStopSync)
            {
                if (--pauseCount <= 0)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// True only while BeginPause calls outnumber EndPause calls.
        /// </summary>
        public static bool IsPaused
        {
            get
            {
                return pauseCount > 0;
            }
        }

        /// <summary>
        /// Outside code that locks this object excludes concurrent
        /// CreateTexture(IXResourceLocation, ...), CreateMesh, CreateAnimationMesh and SaveTexture
        /// calls.
        /// </summary>
        public static object LoadLock
        {
            get
            {
                return loadLock;
            }
        }

        /// <summary>
        /// Fits a requested size to the default device's texture limits and reports whether it
        /// changed. Sides of 1 become 2, and each side is clamped to the maximum texture width or
        /// height. When SupportsPower2 is set, each side is also rounded with XMath.NearestPower2
        /// and clamped again; when SupportsSquareOnly is set, both sides become the larger one.
        /// </summary>
        public static bool AdjustTextureSize(ref int width, ref int height)
        {
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width", width, string.Empty);
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height", height, string.Empty);
            }
            int newWidth = width;
            int newHeight = height;
            if (width == 1)
            {
                newWidth = 2;
            }
            if (height == 1)
            {
                newHeight = 2;
            }
            // Without a default screen or its caps, the method returns false and leaves width and
            // height as passed in, even when a 1 was about to become 2.
            if (DefaultScreen == null || DefaultScreen.Caps == null)
            {
                return false;
            }
            if (newWidth > DefaultScreen.Caps.Caps.MaxTextureWidth)
            {
                newWidth = DefaultScreen.Caps.Caps.MaxTextureWidth;
            }
            if (newHeight > DefaultScreen.Caps.Caps.MaxTextureHeight)
            {
                newHeight = DefaultScreen.Caps.Caps.MaxTextureHeight;
            }
            if (DefaultScreen.Caps.TextureCaps.SupportsPower2)
            {
                newWidth = XMath.NearestPower2(newWidth);
                newHeight = XMath.NearestPower2(newHeight);
                if (newWidth > DefaultScreen.Caps.Caps.MaxTextureWidth)
                {
                    newWidth = DefaultScreen.Caps.Caps.MaxTextureWidth;
                }
                if (newHeight > DefaultScreen.Caps.Caps.MaxTextureHeight)
                {
                    newHeight = DefaultScreen.Caps.Caps.MaxTextureHeight;
                }
            }
            // Square-only example: if the earlier steps leave 256 by 64, this makes it 256 by 256,
            // and the method returns true.
            if (DefaultScreen.Caps.TextureCaps.SupportsSquareOnly)
            {
                newWidth = newHeight = Math.Max(newWidth, newHeight);
            }
            // With neither cap set and a maximum of 2048, a request of 1 by 300 becomes 2 by 300
            // and returns true, while 128 by 128 is unchanged and returns false.
            bool changed = newWidth != width || newHeight != height;
            width = newWidth;
            height = newHeight;
            return changed;
        }

        /// <summary>
        /// Counts mip levels by halving both sides while each is still above mipMapMinSize (4).
        /// Example: 64 by 64 passes at 64, 32, 16 and 8, giving 5 levels; 256 by 8 gives 2; any
        /// side of 4 or less gives 1.
        /// </summary>
        private static int GetTextureMipMapLevel(int width, int height)
        {
            int levels = 1;
            for (; width > mipMapMinSize && height > mipMapMinSize; width /= 2, height /= 2)
            {
                levels++;
            }
            return levels;
        }

        /// <summary>
        /// Overload used by CreateTexture(width, height, usage): it takes the default device's
        /// back-buffer format and the material manager's mip-map setting.
        /// </summary>
        private static Texture CreateEmptyTexture(ref int width, ref int height, Usage usage)
        {
            DefaultScreen.CheckDevicePrepared();
            Format format = DefaultScreen.Device.PresentationParameters.BackBufferFormat;
            return CreateEmptyTexture(ref width, ref height, usage, format, MaterialManager.AutoGenerateMipMap);
        }

        /// <summary>
        /// Creates a managed-pool texture on the default device. With autoMipMap, the screen's
        /// mip-map usage flag is added and 0 levels are requested, so Direct3D builds the whole
        /// chain; otherwise the texture has one level. On OutOfMemoryException or
        /// OutOfVideoMemoryException with CreateEmptyTextureIfNoMemory set, it returns a 2 by 2
        /// single-level texture and sets width and height to 2, which CreateTextureFromBitmap
        /// checks before copying pixels. Other errors are rethrown after tracing.
        /// </summary>
        private static Texture CreateEmptyTexture(ref int width, ref int height, Usage usage, Format format, bool autoMipMap)
        {
            if (format == Format.Unknown)
            {
                throw new ArgumentOutOfRangeException("format", format, string.Empty);
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width", width, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height", height, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
            }
            Texture texture;
            int levels = 1;
            if (autoMipMap)
            {
                usage |= DefaultScreen.TextureMipMapUsage;
                levels = 0;
            }
            DefaultScreen.CheckDevicePrepared();
            try
            {
                texture = new Texture(DefaultScreen.Device, width, height, levels, usage, format, Pool.Managed);
            }
            catch (Exception exception)
            {
                ErrorReportingLogger.ReportNonfatalException(exception);
                Trace.WriteLine("Cannot create a texture");
                Trace.Indent();
                Trace.WriteLine(string.Format("Width = {0}", width));
                Trace.WriteLine(string.Format("Height = {0}", height));
                Trace.WriteLine(string.Format("Usage = {0}", usage.ToString()));
                Trace.WriteLine(string.Format("Format = {0}", format.ToString()));
                Trace.WriteLine(string.Format("Pool = {0}", Pool.Managed));
                Trace.WriteLine(string.Format("AvailableTextureMemory = {0}", DefaultScreen.Device.AvailableTextureMemory));
                Trace.WriteLine(string.Format("BackBufferFormat = {0}", DefaultScreen.presentParameters.BackBufferFormat));
                Trace.WriteLine(string.Format("AutoDepthStencilFormat = {0}", DefaultScreen.presentParameters.AutoDepthStencilFormat));
                Trace.Unindent();
                if (CreateEmptyTextureIfNoMemory && (exception is OutOfMemoryException || exception is OutOfVideoMemoryException))
                {
                    width = 2;
                    height = 2;
                    texture = new Texture(DefaultScreen.Device, 2, 2, 1, usage, format, Pool.Managed);
                }
                else
                {
                    throw;
                }
            }
            // The screen's auto-generation filter is applied only when it is not None; otherwise
            // the texture keeps its default.
            if (DefaultScreen.TextureAutoGenFilter != TextureFilter.None)
            {
                texture.AutoGenerateFilterType = DefaultScreen.TextureAutoGenFilter;
            }
            return texture;
        }

        /// <summary>
        /// Uploads a bitmap into a new texture of the same size. A bitmap whose pixel format maps
        /// to neither X8R8G8B8 nor A8R8G8B8 is first redrawn into a 32-bit copy, which is disposed
        /// at the end; the caller's bitmap is never disposed here.
        /// </summary>
        private static Texture CreateTextureFromBitmap(Bitmap bitmap, Usage usage, bool autoMipMap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            DefaultScreen.CheckDevicePrepared();
            Texture texture;
            bool disposeBitmap = false;
            Format format = XSpaceUtility.GetTextureFormat(bitmap.PixelFormat);
            if (format != Format.X8R8G8B8 && format != Format.A8R8G8B8)
            {
                Size size = bitmap.Size;
                PixelFormat pixelFormat;
                // The ARGB copy is used when the device supports alpha and the source has an alpha
                // channel, or whenever the source is premultiplied. Otherwise the copy is 32-bit
                // RGB and any alpha is dropped.
                if ((DefaultScreen.Caps.TextureCaps.SupportsAlpha && (bitmap.PixelFormat & PixelFormat.Alpha) == PixelFormat.Alpha) || (bitmap.PixelFormat & PixelFormat.PAlpha) == PixelFormat.PAlpha)
                {
                    pixelFormat = PixelFormat.Format32bppArgb;
                }
                else
                {
                    pixelFormat = PixelFormat.Format32bppRgb;
                }
                Bitmap converted = new Bitmap(size.Width, size.Height, pixelFormat);
                using (Graphics graphics = Graphics.FromImage(converted))
                {
                    // Clearing to transparent first makes any pixels the source does not cover
                    // fully transparent in an ARGB copy.
                    graphics.Clear(Color.Transparent);
                    Rectangle destination = new Rectangle(0, 0, size.Width, size.Height);
                    graphics.DrawImage(bitmap, destination, 0, 0, size.Width, size.Height, GraphicsUnit.Pixel);
                }
                disposeBitmap = true;
                bitmap = converted;
                format = XSpaceUtility.GetTextureFormat(converted.PixelFormat);
            }
            // Format.Unknown means the pixel format has no texture mapping even after conversion,
            // so Texture.FromBitmap converts the bitmap itself.
            if (format != Format.Unknown)
            {
                int width = bitmap.Width;
                int height = bitmap.Height;
                texture = CreateEmptyTexture(ref width, ref height, usage, format, autoMipMap);
                // Rows are copied only when CreateEmptyTexture kept the requested size; after its
                // out-of-memory fallback to 2 by 2, no pixels are copied.
                if (width == bitmap.Width && height == bitmap.Height)
                {
                    try
                    {
                        int pitch;
                        GraphicsStream stream = texture.LockRectangle(0, new Rectangle(0, 0, width, height), LockFlags.None, out pitch);
                        try
                        {
                            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                            try
                            {
                                // StrideCopy moves height rows of width times the pixel size in
                                // bytes from the bitmap's stride to the texture's pitch, which can
                                // differ. For example, 100 pixels of a 4-byte format copy 400
                                // bytes per row.
                                XMemory.StrideCopy(stream.InternalData, pitch, data.Scan0, data.Stride, width * XSpaceUtility.GetPixelByteSize(format), height);
                            }
                            finally
                            {
                                // The nested finally blocks release the bitmap lock, the graphics
                                // stream and the texture lock in reverse order of acquisition,
                                // even if the copy throws.
                                bitmap.UnlockBits(data);
                            }
                        }
                        finally
                        {
                            stream.Dispose();
                        }
                    }
                    finally
                    {
                        texture.UnlockRectangle(0);
                    }
                }
                if (autoMipMap)
                {
                    // Lower mip levels are generated from level 0 after the upload, since only
                    // level 0 was written.
                    texture.GenerateMipSubLevels();
                }
            }
            else
            {
                texture = Texture.FromBitmap(DefaultScreen.Device, bitmap, usage, Pool.Managed);
            }
            if (DefaultScreen.TextureAutoGenFilter != TextureFilter.None)
            {
                texture.AutoGenerateFilterType = DefaultScreen.TextureAutoGenFilter;
            }
            if (disposeBitmap)
            {
                bitmap.Dispose();
            }
            return texture;
        }

        /// <summary>
        /// The string overloads resolve the name with XFileResourceLocator.FindFile and end in the
        /// pooled CreateTexture(IXResourceLocation, Color, bool); Color.Empty means no color key.
        /// </summary>
        public static Texture CreateTexture(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateTexture(fileName, Color.Empty);
        }

        public static Texture CreateTexture(string fileName, Color key)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateTexture(fileName, key, MaterialManager.AutoGenerateMipMap);
        }

        /// <summary>
        /// Wraps the resolved path in an XFileResourceLocation, so the pool key is per resolved
        /// file.
        /// </summary>
        public static Texture CreateTexture(string fileName, Color key, bool autoMipMap)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateTexture(new XFileResourceLocation(XFileResourceLocator.FindFile(fileName)), key, autoMipMap);
        }

        /// <summary>
        /// The resource overloads default to no color key and to the material manager's mip-map
        /// setting.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Texture CreateTexture(IXResourceLocation resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            return CreateTexture(resource, Color.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Texture CreateTexture(IXResourceLocation resource, Color key)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            return CreateTexture(resource, key, MaterialManager.AutoGenerateMipMap);
        }

        /// <summary>
        /// Chooses the load format. Direct3D's CheckTextureRequirements suggests a format for the
        /// device, and a suggestion equal to the image's own format is used as is. If the
        /// suggestion falls in a wider class than the source (up to 4 bytes per pixel counts as
        /// 32-bit, more as 64-bit), a format of the source's class is picked instead, keeping alpha
        /// when the source has it. Otherwise the suggestion is used.
        /// </summary>
        private static Format AdjustTextureFormat(ImageInformation textureInfo, Usage usage)
        {
            TextureRequirements requirements = new TextureRequirements();
            requirements.Format = textureInfo.Format;
            requirements.Width = textureInfo.Width;
            requirements.Height = textureInfo.Height;
            requirements.NumberMipLevels = textureInfo.MipLevels;
            try
            {
                DefaultScreen.CheckDevicePrepared();
                // A NotAvailableException here is logged and not rethrown; the comparison below
                // then runs on whatever requirements holds.
                TextureLoader.CheckTextureRequirements(DefaultScreen.Device, usage, Pool.Managed, out requirements);
            }
            catch (NotAvailableException exception)
            {
                ErrorReportingLogger.ReportNonfatalException(exception);
            }
            if (requirements.Format == textureInfo.Format)
            {
                return requirements.Format;
            }
            int sourceBits = XSpaceUtility.GetPixelByteSize(textureInfo.Format) <= 4 ? 32 : 64;
            int targetBits = XSpaceUtility.GetPixelByteSize(requirements.Format) <= 4 ? 32 : 64;
            // Example: a 4-byte source with alpha whose suggestion is an 8-byte format gives
            // A8R8G8B8; the same source without alpha gives X8R8G8B8.
            if (targetBits > sourceBits)
            {
                if (XSpaceUtility.IsAlphaFormat(textureInfo.Format))
                {
                    if (sourceBits <= 32)
                    {
                        return Format.A8R8G8B8;
                    }
                    return Format.A16B16G16R16;
                }
                if (sourceBits <= 32)
                {
                    return Format.X8R8G8B8;
                }
                return Format.A16B16G16R16;
            }
            return requirements.Format;
        }

        /// <summary>
        /// Main texture loader. Under LoadLock and the pool lock, it returns the pooled texture for
        /// (resource, key) unless that texture is missing or disposed. Otherwise it loads the image
        /// from a file path or from the resource's stream and stores it in both pools. A stream
        /// resource that yields no stream returns null, and nothing is cached.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Texture CreateTexture(IXResourceLocation resource, Color key, bool autoMipMap)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            lock (LoadLock)
            {
                XPooledTextureKey poolKey = new XPooledTextureKey(resource, key);
                Texture texture;
                lock (texturePool.SyncRoot)
                {
                    texture = texturePool.GetObject(poolKey);
                    if (texture == null || texture.Disposed)
                    {
                        texture = null;
                        // When key is Color.Empty, 0 is passed, which leaves color keying off;
                        // otherwise the key's ARGB value is used.
                        int colorKey = (key == Color.Empty) ? 0 : key.ToArgb();
                        Usage usage = Usage.None;
                        // Triangle filtering with dithering is used when the image is scaled, and
                        // box filtering when mip levels are generated.
                        Filter filter = Filter.Triangle | Filter.Dither;
                        Filter mipFilter = Filter.Box;
                        // Mip levels: the screen's default count when the material manager
                        // auto-generates mip maps, otherwise -1. When autoMipMap is false, the
                        // count is forced to 1 in either case.
                        int mipLevels = MaterialManager.AutoGenerateMipMap ? DefaultScreen.TextureDefaultMipMapLevel : -1;
                        if (!autoMipMap)
                        {
                            mipLevels = 1;
                        }
                        if (resource is XFileResourceLocation)
                        {
                            string fullName = ((XFileResourceLocation)resource).FullName;
                            // A missing file raises FileNotFoundException carrying the framework's
                            // standard message and the full path.
                            if (!File.Exists(fullName))
                            {
                                throw new FileNotFoundException(new FileNotFoundException().Message, fullName);
                            }
                            ImageInformation info = new ImageInformation();
                            try
                            {
                                // If reading the header fails, the image is loaded through GDI+
                                // instead, and the Direct3D load below is skipped because texture
                                // is no longer null.
                                info = TextureLoader.ImageInformationFromFile(fullName);
                            }
                            catch (Exception infoException)
                            {
                                ErrorReportingLogger.ReportNonfatalException(infoException);
                                using (Bitmap bitmap = (Bitmap)Image.FromFile(fullName))
                                {
                                    texture = CreateTexture(bitmap, autoMipMap);
                                }
                            }
                            if (texture == null)
                            {
                                // Reached only when the header was read; the format is adjusted
                                // from it before loading.
                                Format format = AdjustTextureFormat(info, usage);
                                DefaultScreen.CheckDevicePrepared();
                                try
                                {
                                    try
                                    {
                                        // If the Direct3D loader fails, the file is loaded again
                                        // through GDI+ and CreateTexture(Bitmap, bool); only a
                                        // failure of that fallback reaches the outer catch.
                                        texture = TextureLoader.FromFile(DefaultScreen.Device, ((XFileResourceLocation)resource).FullName, -1, -1, mipLevels, usage, format, Pool.Managed, filter, mipFilter, colorKey);
                                        // When mip maps were requested, GenerateMipSubLevels fills
                                        // the lower levels from the loaded top level.
                                        if (autoMipMap)
                                        {
                                            texture.GenerateMipSubLevels();
                                        }
                                    }
                                    catch (Exception loadException)
                                    {
                                        ErrorReportingLogger.ReportNonfatalException(loadException);
                                        using (Bitmap bitmap = (Bitmap)Image.FromFile(fullName))
                                        {
                                            texture = CreateTexture(bitmap, autoMipMap);
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    ErrorReportingLogger.ReportNonfatalException(exception);
                                    Trace.WriteLine("Cannot create a texture:");
                                    Trace.Indent();
                                    Trace.WriteLine(string.Format("Width = {0}", info.Width));
                                    Trace.WriteLine(string.Format("Height = {0}", info.Height));
                                    Trace.WriteLine(string.Format("Usage = {0}", usage.ToString()));
                                    Trace.WriteLine(string.Format("Format = {0}", format.ToString()));
                                    Trace.WriteLine(string.Format("Pool = {0}", Pool.Managed));
                                    Trace.WriteLine(string.Format("FilterA = {0}", filter.ToString()));
                                    Trace.WriteLine(string.Format("FilterB = {0}", mipFilter.ToString()));
                                    Trace.WriteLine(string.Format("ColorKey = {0}", colorKey.ToString()));
                                    Trace.WriteLine(string.Format("MipLevel = {0}", mipLevels.ToString()));
                                    Trace.WriteLine(string.Format("AvailableTextureMemory = {0}", DefaultScreen.Device.AvailableTextureMemory));
                                    Trace.WriteLine(string.Format("BackBufferFormat = {0}", DefaultScreen.presentParameters.BackBufferFormat));
                                    Trace.WriteLine(string.Format("AutoDepthStencilFormat = {0}", DefaultScreen.presentParameters.AutoDepthStencilFormat));
                                    Trace.Unindent();
                                    // With CreateEmptyTextureIfNoMemory set, out-of-memory
                                    // failures become a 2 by 2 texture, which is still pooled
                                    // under the key like a real load.
                                    if (CreateEmptyTextureIfNoMemory && (exception is OutOfMemoryException || exception is OutOfVideoMemoryException))
                                    {
                                        texture = new Texture(DefaultScreen.Device, 2, 2, 1, usage, format, Pool.Managed);
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                        else
                        {
                            using (Stream stream = resource.ResourceStream)
                            {
                                if (stream == null)
                                {
                                    return null;
                                }
                                // Reading the header advances the stream, so its position is
                                // restored first; the full load then reads the image again from
                                // the same start.
                                long position = stream.Position;
                                ImageInformation info = TextureLoader.ImageInformationFromStream(stream);
                                stream.Seek(position, SeekOrigin.Begin);
                                Format format = AdjustTextureFormat(info, usage);
                                DefaultScreen.CheckDevicePrepared();
                                try
                                {
                                    try
                                    {
                                        texture = TextureLoader.FromStream(DefaultScreen.Device, stream, -1, -1, mipLevels, usage, format, Pool.Managed, filter, mipFilter, colorKey);
                                    }
                                    catch (Exception loadException)
                                    {
                                        ErrorReportingLogger.ReportNonfatalException(loadException);
                                        using (Bitmap bitmap = (Bitmap)Image.FromStream(stream))
                                        {
                                            // This GDI+ fallback calls CreateTexture(Bitmap),
                                            // which uses the material manager's mip-map setting
                                            // rather than autoMipMap.
                                            texture = CreateTexture(bitmap);
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    ErrorReportingLogger.ReportNonfatalException(exception);
                                    Trace.WriteLine("Cannot create a texture:");
                                    Trace.Indent();
                                    Trace.WriteLine(string.Format("Width = {0}", info.Width));
                                    Trace.WriteLine(string.Format("Height = {0}", info.Height));
                                    Trace.WriteLine(string.Format("Usage = {0}", usage.ToString()));
                                    Trace.WriteLine(string.Format("Format = {0}", format.ToString()));
                                    Trace.WriteLine(string.Format("Pool = {0}", Pool.Managed));
                                    Trace.WriteLine(string.Format("FilterA = {0}", filter.ToString()));
                                    Trace.WriteLine(string.Format("FilterB = {0}", mipFilter.ToString()));
                                    Trace.WriteLine(string.Format("ColorKey = {0}", colorKey.ToString(CultureInfo.InvariantCulture)));
                                    Trace.WriteLine(string.Format("MipLevel = {0}", mipLevels.ToString(CultureInfo.InvariantCulture)));
                                    Trace.WriteLine(string.Format("AvailableTextureMemory = {0}", DefaultScreen.Device.AvailableTextureMemory));
                                    Trace.WriteLine(string.Format("BackBufferFormat = {0}", DefaultScreen.presentParameters.BackBufferFormat));
                                    Trace.WriteLine(string.Format("AutoDepthStencilFormat = {0}", DefaultScreen.presentParameters.AutoDepthStencilFormat));
                                    Trace.Unindent();
                                    if (CreateEmptyTextureIfNoMemory && (exception is OutOfMemoryException || exception is OutOfVideoMemoryException))
                                    {
                                        texture = new Texture(DefaultScreen.Device, 2, 2, 1, usage, format, Pool.Managed);
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                        if (DefaultScreen.TextureAutoGenFilter != TextureFilter.None)
                        {
                            texture.AutoGenerateFilterType = DefaultScreen.TextureAutoGenFilter;
                        }
                        // Both pools get the entry; texturePoolPersist survives ClearTexturePool,
                        // so the source location stays retrievable.
                        texturePool[poolKey] = texture;
                        texturePoolPersist[poolKey] = texture;
                    }
                }
                return texture;
            }
        }

        /// <summary>
        /// The manifest overloads wrap the type and name in an XAssemblyManifestResourceLocation,
        /// so the texture is read from that location's resource stream and pooled per location and
        /// key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Texture CreateTexture(Type manifestType, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            return CreateTexture(manifestType, name, Color.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Texture CreateTexture(Type manifestType, string name, Color key)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            return CreateTexture(manifestType, name, key, MaterialManager.AutoGenerateMipMap);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Texture CreateTexture(Type manifestType, string name, Color key, bool autoMipMap)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            return CreateTexture(new XAssemblyManifestResourceLocation(manifestType, name), key, autoMipMap);
        }

        /// <summary>
        /// Requires both sides to be above 1, unlike the Usage overload, which accepts 1 and lets
        /// AdjustTextureSize raise it to 2.
        /// </summary>
        public static Texture CreateTexture(int width, int height)
        {
            if (width <= 1)
            {
                throw new ArgumentOutOfRangeException("width", width, string.Empty);
            }
            if (height <= 1)
            {
                throw new ArgumentOutOfRangeException("height", height, string.Empty);
            }
            return CreateTexture(width, height, Usage.None);
        }

        /// <summary>
        /// Adjusts the size to the device caps, then creates an empty texture in the back-buffer
        /// format; the adjusted size is not reported back to the caller.
        /// </summary>
        public static Texture CreateTexture(int width, int height, Usage usage)
        {
            AdjustTextureSize(ref width, ref height);
            return CreateEmptyTexture(ref width, ref height, usage);
        }

        public static Texture CreateTexture(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            return CreateTexture(bitmap, MaterialManager.AutoGenerateMipMap);
        }

        /// <summary>
        /// Passes resize as true, so the bitmap is stretched when its size has to be adjusted.
        /// </summary>
        public static Texture CreateTexture(Bitmap bitmap, bool autoMipMap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            return CreateTexture(bitmap, autoMipMap, true);
        }

        /// <summary>
        /// If AdjustTextureSize leaves the size alone, the bitmap is uploaded directly. Otherwise
        /// it is drawn into a temporary 32-bit bitmap of the adjusted size: stretched when resize
        /// is true, or placed unscaled at the top-left when false. That copy is uploaded and then
        /// disposed.
        /// </summary>
        public static Texture CreateTexture(Bitmap bitmap, bool autoMipMap, bool resize)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            int width = bitmap.Width;
            int height = bitmap.Height;
            if (!AdjustTextureSize(ref width, ref height))
            {
                return CreateTextureFromBitmap(bitmap, Usage.None, autoMipMap);
            }
            PixelFormat pixelFormat;
            // Formats without alpha go to 32-bit RGB and every other format to 32-bit ARGB, so an
            // alpha channel survives the redraw when there is one.
            switch (bitmap.PixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format24bppRgb:
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format1bppIndexed:
                case PixelFormat.Format4bppIndexed:
                case PixelFormat.Format8bppIndexed:
                case PixelFormat.Format16bppGrayScale:
                case PixelFormat.Format48bppRgb:
                    pixelFormat = PixelFormat.Format32bppRgb;
                    break;
                default:
                    pixelFormat = PixelFormat.Format32bppArgb;
                    break;
            }
            using (Bitmap resized = new Bitmap(width, height, pixelFormat))
            {
                using (Graphics graphics = Graphics.FromImage(resized))
                {
                    graphics.Clear(Color.Transparent);
                    if (resize)
                    {
                        graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height), new Rectangle(new Point(0, 0), bitmap.Size), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        // Unscaled drawing leaves the area beyond the bitmap transparent and keeps
                        // each pixel at the same coordinates as in the bitmap.
                        graphics.DrawImageUnscaled(bitmap, 0, 0);
                    }
                }
                return CreateTextureFromBitmap(resized, Usage.None, autoMipMap);
            }
        }

        /// <summary>
        /// Writes a texture to fileName, creating the directory and deleting any existing file
        /// first. For PNG with an alpha texture format, the texture goes through a GDI+ bitmap, and
        /// an ArgumentException on that path falls back to TextureLoader.Save. When copy is false,
        /// the texture is re-keyed to the new file, so a later SaveTexture(texture) writes there.
        /// </summary>
        public static void SaveTexture(Texture texture, string fileName, ImageFileFormat format, bool copy)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            // An empty file name is rejected with ArgumentNullException, as is a null one.
            if (fileName == null || fileName.Length == 0)
            {
                throw new ArgumentNullException("fileName");
            }
            lock (LoadLock)
            {
                if (format == ImageFileFormat.Png && XSpaceUtility.IsAlphaFormat(XSpaceUtility.GetTextureFormat(texture)))
                {
                    try
                    {
                        using (Bitmap bitmap = XSpaceUtility.CreateBitmap(texture))
                        {
                            string directory = Path.GetDirectoryName(fileName);
                            if (directory != null && directory.Length != 0)
                            {
                                Directory.CreateDirectory(directory);
                            }
                            if (File.Exists(fileName))
                            {
                                File.Delete(fileName);
                            }
                            bitmap.Save(fileName, ImageFormat.Png);
                        }
                    }
                    catch (ArgumentException exception)
                    {
                        ErrorReportingLogger.ReportNonfatalException(exception);
                        string directory = Path.GetDirectoryName(fileName);
                        if (directory != null && directory.Length != 0)
                        {
                            Directory.CreateDirectory(directory);
                        }
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        TextureLoader.Save(fileName, format, texture);
                    }
                }
                else
                {
                    string directory = Path.GetDirectoryName(fileName);
                    if (directory != null && directory.Length != 0)
                    {
                        Directory.CreateDirectory(directory);
                    }
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    TextureLoader.Save(fileName, format, texture);
                }
                if (!copy)
                {
                    SetTextureResourceLocation(texture, new XFileResourceLocation(fileName));
                }
            }
        }

        /// <summary>
        /// Saves back to the file the texture was loaded from or last saved to, choosing the image
        /// format from the file extension. A texture with no file location in texturePoolPersist,
        /// such as one made from a bitmap or a manifest resource, throws InvalidOperationException.
        /// </summary>
        public static void SaveTexture(Texture texture)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            IXResourceLocation location = GetTextureResourceLocation(texture);
            string fileName;
            if (location != null && location is XFileResourceLocation)
            {
                fileName = location.FullName;
            }
            else
            {
                throw new InvalidOperationException();
            }
            SaveTexture(texture, fileName, XSpaceUtility.ImageFileFormatFromFileExtension(Path.GetExtension(fileName)), false);
        }

        /// <summary>
        /// Wraps the texture in tiles described by an XTileCut built from the counts, tile size,
        /// border and spacing; the cut is not validated here.
        /// </summary>
        public static XTextureTiles CreateTextureTiles(Texture texture, int countX, int countY, int tileWidth, int tileHeight, int borderX, int borderY, int spaceX, int spaceY)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            return new XTextureTiles(texture, new XTileCut(countX, countY, tileWidth, tileHeight, borderX, borderY, spaceX, spaceY));
        }

        public static XTextureTiles CreateTextureTiles(Texture texture, int countX, int countY, int tileWidth, int tileHeight)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            return CreateTextureTiles(texture, countX, countY, tileWidth, tileHeight, 0, 0, 0, 0);
        }

        /// <summary>
        /// The whole texture as a single tile of its full size.
        /// </summary>
        public static XTextureTiles CreateTextureTiles(Texture texture)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            Size size = XSpaceUtility.GetTextureSize(texture);
            return CreateTextureTiles(texture, 1, 1, size.Width, size.Height);
        }

        /// <summary>
        /// Builds the cut from the bitmap's own width and height, then uploads the bitmap without
        /// resizing. Since the bitmap sits unscaled at the origin, tile positions computed from it
        /// address the same pixels in a possibly larger texture. The texture is not pooled.
        /// </summary>
        public static XTextureTiles CreateTextureTiles(Bitmap bitmap, int countX, int countY, int borderX, int borderY, int spaceX, int spaceY)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            XTileCut cut = new XTileCut();
            cut.BorderX = borderX;
            cut.BorderY = borderY;
            cut.SpaceX = spaceX;
            cut.SpaceY = spaceY;
            cut.SetCountX(countX, bitmap.Width);
            cut.SetCountY(countY, bitmap.Height);
            return new XTextureTiles(CreateTexture(bitmap, MaterialManager.AutoGenerateMipMap, false), cut);
        }

        public static XTextureTiles CreateTextureTiles(Bitmap bitmap, int countX, int countY)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            return CreateTextureTiles(bitmap, countX, countY, 0, 0, 0, 0);
        }

        /// <summary>
        /// Tile size is the texture size divided by the count, using integer division. For example,
        /// 256 pixels wide with 3 columns gives 85-pixel tiles, leaving 1 pixel unused.
        /// </summary>
        public static XTextureTiles CreateTextureTiles(Texture texture, int countX, int countY)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            if (countX <= 0)
            {
                throw new ArgumentOutOfRangeException("countX", countX, string.Empty);
            }
            if (countY <= 0)
            {
                throw new ArgumentOutOfRangeException("countY", countY, string.Empty);
            }
            Size size = XSpaceUtility.GetTextureSize(texture);
            return CreateTextureTiles(texture, countX, countY, size.Width / countX, size.Height / countY);
        }

        /// <summary>
        /// A single row of countX tiles.
        /// </summary>
        public static XTextureTiles CreateTextureTiles(Bitmap bitmap, int countX)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            return CreateTextureTiles(bitmap, countX, 1);
        }

        /// <summary>
        /// One tile covering the whole bitmap.
        /// </summary>
        public static XTextureTiles CreateTextureTiles(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            return CreateTextureTiles(bitmap, 1);
        }

        /// <summary>
        /// Prepares a mesh for the material meshes. When it is not in the managed pool or lacks
        /// normals, it is cloned onto the default device with the screen's creation flags; normals
        /// are added and computed if they were missing; the original is disposed; and the ref
        /// parameter is replaced by the clone. Callers must continue with the reference they get
        /// back, because the one they passed may now be disposed.
        /// </summary>
        internal static unsafe void AdjustMesh(ref Microsoft.DirectX.Direct3D.Mesh mesh)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == IntPtr.Zero)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (!mesh.Options.Managed || (mesh.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
            {
                XScreen screen = DefaultScreen;
                Microsoft.DirectX.Direct3D.Mesh cloned;
                if ((mesh.VertexFormat & VertexFormats.Normal) != VertexFormats.Normal)
                {
                    screen.CheckDevicePrepared();
                    cloned = mesh.Clone(screen.MeshCreationFlags, mesh.VertexFormat | VertexFormats.Normal, screen.Device);
                    cloned.ComputeNormals();
                }
                else
                {
                    screen.CheckDevicePrepared();
                    cloned = mesh.Clone(screen.MeshCreationFlags, mesh.VertexFormat, screen.Device);
                }
                mesh.Dispose();
                mesh = cloned;
            }
        }

        /// <summary>
        /// Pooled loader for hierarchical meshes. Unless a live mesh is pooled for the resource, it
        /// loads the frame hierarchy from the file or stream, using an XAnimationAllocateHierarchy
        /// that carries the resource and cull mode, wraps the root frame in an XAnimationMesh and
        /// pools it. A stream resource with no stream returns null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XAnimationMesh CreateAnimationMesh(IXResourceLocation resource, XMaterialCullMode cull)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            lock (LoadLock)
            {
                XAnimationMesh mesh;
                lock (animMeshPool.SyncRoot)
                {
                    mesh = animMeshPool.GetObject(resource);
                    if (mesh == null || mesh.IsDisposed)
                    {
                        AnimationRootFrame rootFrame;
                        XScreen screen = DefaultScreen;
                        if (resource is XFileResourceLocation)
                        {
                            if (!File.Exists(((XFileResourceLocation)resource).FullName))
                            {
                                throw new FileNotFoundException(new FileNotFoundException().Message, ((XFileResourceLocation)resource).FullName);
                            }
                            screen.CheckDevicePrepared();
                            rootFrame = Microsoft.DirectX.Direct3D.Mesh.LoadHierarchyFromFile(((XFileResourceLocation)resource).FullName, screen.MeshCreationFlags, screen.Device, new XAnimationAllocateHierarchy(resource, cull), new XEmptyLoadUserData());
                        }
                        else
                        {
                            using (Stream stream = resource.ResourceStream)
                            {
                                if (stream == null)
                                {
                                    return null;
                                }
                                screen.CheckDevicePrepared();
                                rootFrame = Microsoft.DirectX.Direct3D.Mesh.LoadHierarchy(stream, screen.MeshCreationFlags, screen.Device, new XAnimationAllocateHierarchy(resource, cull), new XEmptyLoadUserData());
                            }
                        }
                        mesh = new XAnimationMesh(rootFrame);
                        animMeshPool[resource] = mesh;
                        mesh.Resource = resource;
                    }
                }
                return mesh;
            }
        }

        /// <summary>
        /// Builds an XMaterialMesh from a loaded mesh: one XMaterial per ExtendedMaterial entry,
        /// sharing the resource's container and the given cull mode. Each subset gets the material
        /// at its AttributeId, so every attribute id must be below material.Length.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static unsafe XMaterialMesh CreateMesh(IXResourceLocation resource, Microsoft.DirectX.Direct3D.Mesh mesh, ExtendedMaterial[] material, XMaterialCullMode cull)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            if (material == null)
            {
                throw new ArgumentNullException("material");
            }
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == IntPtr.Zero)
            {
                throw new ObjectDisposedException("mesh");
            }
            AdjustMesh(ref mesh);
            XMaterialMesh materialMesh = new XMaterialMesh(mesh, material.Length);
            materialMesh.UsingProgressiveMesh = true;
            XMaterial[] materials = new XMaterial[material.Length];
            for (int index = 0, count = materials.Length; index < count; index++)
            {
                materials[index] = new XMaterial(material[index], resource.Container);
                materials[index].CullMode = cull;
            }
            for (int index = 0, count = materialMesh.Subsets.Length; index < count; index++)
            {
                XMaterialMeshSubset subset = materialMesh.Subsets[index];
                subset.Material = materials[subset.AttributeId];
            }
            return materialMesh;
        }

        /// <summary>
        /// Same as the overload above, with the cull mode left Unspecified.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static unsafe XMaterialMesh CreateMesh(IXResourceLocation resource, Microsoft.DirectX.Direct3D.Mesh mesh, ExtendedMaterial[] material)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            if (material == null)
            {
                throw new ArgumentNullException("material");
            }
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == IntPtr.Zero)
            {
                throw new ObjectDisposedException("mesh");
            }
            return CreateMesh(resource, mesh, material, XMaterialCullMode.Unspecified);
        }

        /// <summary>
        /// Skinned variant: subset i takes the material named by boneCombination[i].AttributeId, so
        /// the bone combination array needs at least as many entries as the mesh has subsets, in
        /// the same order.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static unsafe XMaterialMesh CreateMesh(IXResourceLocation resource, Microsoft.DirectX.Direct3D.Mesh mesh, BoneCombination[] boneCombination, ExtendedMaterial[] material, XMaterialCullMode cull)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            if (material == null)
            {
                throw new ArgumentNullException("material");
            }
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == IntPtr.Zero)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (boneCombination == null)
            {
                throw new ArgumentNullException("boneCombination");
            }
            AdjustMesh(ref mesh);
            XMaterialMesh materialMesh = new XMaterialMesh(mesh);
            materialMesh.UsingProgressiveMesh = true;
            int materialCount = material.Length;
            XMaterial[] materials = new XMaterial[materialCount];
            for (int index = 0; index < materialCount; index++)
            {
                materials[index] = new XMaterial(material[index], resource.Container);
                materials[index].CullMode = cull;
            }
            XMaterialMeshSubset[] subsets = materialMesh.Subsets;
            for (int index = 0, count = subsets.Length; index < count; index++)
            {
                subsets[index].Material = materials[boneCombination[index].AttributeId];
            }
            return materialMesh;
        }

        /// <summary>
        /// Skinned overload with the cull mode left Unspecified.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static unsafe XMaterialMesh CreateMesh(IXResourceLocation resource, Microsoft.DirectX.Direct3D.Mesh mesh, BoneCombination[] boneCombination, ExtendedMaterial[] material)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            if (material == null)
            {
                throw new ArgumentNullException("material");
            }
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == IntPtr.Zero)
            {
                throw new ObjectDisposedException("mesh");
            }
            if (boneCombination == null)
            {
                throw new ArgumentNullException("boneCombination");
            }
            return CreateMesh(resource, mesh, boneCombination, material, XMaterialCullMode.Unspecified);
        }

        /// <summary>
        /// Pooled X-file loader. A mesh already pooled for the resource is returned as it is.
        /// Otherwise the mesh is loaded from the file or stream, cleaned, compacted and sorted by
        /// attribute; its materials are adjusted by XMaterial.AdjustXFileMaterial; and the result
        /// is wrapped by CreateMesh and pooled. A stream resource with no stream returns null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMesh(IXResourceLocation resource, XMaterialCullMode cull)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            lock (LoadLock)
            {
                XMaterialMesh materialMesh;
                lock (meshPool.SyncRoot)
                {
                    materialMesh = meshPool.GetObject(resource);
                    if (materialMesh == null)
                    {
                        ExtendedMaterial[] materials;
                        GraphicsStream adjacency;
                        Microsoft.DirectX.Direct3D.Mesh mesh;
                        XScreen screen = DefaultScreen;
                        Device device = screen.Device;
                        if (resource is XFileResourceLocation)
                        {
                            if (!File.Exists(((XFileResourceLocation)resource).FullName))
                            {
                                throw new FileNotFoundException(new FileNotFoundException().Message, ((XFileResourceLocation)resource).FullName);
                            }
                            screen.CheckDevicePrepared();
                            mesh = Microsoft.DirectX.Direct3D.Mesh.FromFile(((XFileResourceLocation)resource).FullName, screen.MeshCreationFlags, device, out adjacency, out materials);
                        }
                        else
                        {
                            using (Stream stream = resource.ResourceStream)
                            {
                                if (stream == null)
                                {
                                    return null;
                                }
                                screen.CheckDevicePrepared();
                                mesh = Microsoft.DirectX.Direct3D.Mesh.FromStream(stream, screen.MeshCreationFlags, device, out adjacency, out materials);
                            }
                        }
                        // Mesh.Clean returns a new mesh and rewrites the adjacency for it; the
                        // optimization below uses that adjacency, and attribute sorting groups
                        // faces by material so each subset is one contiguous face range.
                        Microsoft.DirectX.Direct3D.Mesh cleaned = Microsoft.DirectX.Direct3D.Mesh.Clean(CleanType.Optimization, mesh, adjacency, adjacency);
                        mesh = cleaned;
                        mesh.OptimizeInPlace(MeshFlags.OptimizeCompact | MeshFlags.OptimizeAttributeSort, adjacency);
                        XMaterial.AdjustXFileMaterial(materials);
                        materialMesh = CreateMesh(resource, mesh, materials, cull);
                        meshPool.AddObject(resource, materialMesh);
                        materialMesh.Resource = resource;
                    }
                }
                return materialMesh;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMesh(IXResourceLocation resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            return CreateMesh(resource, XMaterialCullMode.Unspecified);
        }

        /// <summary>
        /// The file name overloads resolve the path with XFileResourceLocator.FindFile, so pooling
        /// is per resolved file.
        /// </summary>
        public static XMaterialMesh CreateMesh(string fileName, XMaterialCullMode cull)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateMesh(new XFileResourceLocation(XFileResourceLocator.FindFile(fileName)), cull);
        }

        public static XMaterialMesh CreateMesh(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateMesh(fileName, XMaterialCullMode.Unspecified);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMesh(Type manifestType, string name, XMaterialCullMode cull)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            return CreateMesh(new XAssemblyManifestResourceLocation(manifestType, name), cull);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMesh(Type manifestType, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            return CreateMesh(manifestType, name, XMaterialCullMode.Unspecified);
        }

        /// <summary>
        /// OBJ loading is not pooled; each call parses the text again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFromObj(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            return CreateMeshFromObj(reader, null);
        }

        /// <summary>
        /// With a null sourceDirectory, material libraries and textures are looked up only through
        /// XFileResourceLocator.FindFile.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFromObj(TextReader reader, string sourceDirectory)
        {
            return new LoaderOBJ().ReadFile(reader, sourceDirectory);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFromObj(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            return CreateMeshFromObj(stream, null);
        }

        /// <summary>
        /// Disposing the StreamReader also closes the caller's stream.
        /// </summary>
        public static XMaterialMesh CreateMeshFromObj(Stream stream, string sourceDirectory)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            using (TextReader reader = new StreamReader(stream))
            {
                return CreateMeshFromObj(reader, sourceDirectory);
            }
        }

        /// <summary>
        /// Passes the OBJ file's directory, so a relative mtllib name and texture names are tried
        /// next to the file first.
        /// </summary>
        public static XMaterialMesh CreateMeshFromObj(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            fileName = XFileResourceLocator.FindFile(fileName);
            using (TextReader reader = new StreamReader(fileName))
            {
                return CreateMeshFromObj(reader, Path.GetDirectoryName(fileName));
            }
        }

        /// <summary>
        /// Opens the file read-only and passes its directory for texture lookup; the result is not
        /// pooled.
        /// </summary>
        [DefaultMethod]
        public static XMaterialMesh CreateMeshFrom3ds(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(stream);
                try
                {
                    return CreateMeshFrom3ds(reader, Path.GetDirectoryName(fileName));
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Closing the BinaryReader also closes the stream that was passed in.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFrom3ds(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                return CreateMeshFrom3ds(reader, null);
            }
            finally
            {
                reader.Close();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFrom3ds(Stream stream, string sourceDirectory)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                return CreateMeshFrom3ds(reader, sourceDirectory);
            }
            finally
            {
                reader.Close();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFrom3ds(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            return CreateMeshFrom3ds(reader, null);
        }

        /// <summary>
        /// Each call uses a fresh Loader3DS, whose fields hold the parse state.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialMesh CreateMeshFrom3ds(BinaryReader reader, string sourceDirectory)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            return new Loader3DS().ReadFile(reader, sourceDirectory);
        }

        /// <summary>
        /// The animation mesh overloads default the cull mode to Unspecified and resolve file names
        /// with FindFile before calling the pooled loader.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XAnimationMesh CreateAnimationMesh(IXResourceLocation resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }
            return CreateAnimationMesh(resource, XMaterialCullMode.Unspecified);
        }

        public static XAnimationMesh CreateAnimationMesh(string fileName, XMaterialCullMode cull)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateAnimationMesh(new XFileResourceLocation(XFileResourceLocator.FindFile(fileName)), cull);
        }

        public static XAnimationMesh CreateAnimationMesh(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            return CreateAnimationMesh(fileName, XMaterialCullMode.Unspecified);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XAnimationMesh CreateAnimationMesh(Type manifestType, string name, XMaterialCullMode cull)
        {
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return CreateAnimationMesh(new XAssemblyManifestResourceLocation(manifestType, name), cull);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XAnimationMesh CreateAnimationMesh(Type manifestType, string name)
        {
            if (manifestType == null)
            {
                throw new ArgumentNullException("manifestType");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return CreateAnimationMesh(manifestType, name, XMaterialCullMode.Unspecified);
        }

        /// <summary>
        /// Returns the Direct3D font for a GDI+ font on the default device, creating it and caching
        /// it under the GDI+ font object; a cached font that was disposed is replaced.
        /// </summary>
        public static Microsoft.DirectX.Direct3D.Font CreateFont(System.Drawing.Font font)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            lock (fontPool.SyncRoot)
            {
                Microsoft.DirectX.Direct3D.Font deviceFont = (Microsoft.DirectX.Direct3D.Font)fontPool[font];
                if (deviceFont == null || deviceFont.Disposed)
                {
                    if (deviceFont != null && deviceFont.Disposed)
                    {
                        fontPool.Remove(deviceFont);
                    }
                    DefaultScreen.CheckDevicePrepared();
                    deviceFont = new Microsoft.DirectX.Direct3D.Font(DefaultScreen.Device, font);
                    fontPool[font] = deviceFont;
                }
                return deviceFont;
            }
        }

        /// <summary>
        /// Per-entry step of DisposeFonts. Fonts that are already disposed or have no COM pointer
        /// are only collected; fonts on the given device are disposed and collected; fonts on other
        /// devices are left alone. The font is locked while these checks run.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private static unsafe void __DisposeFontPoolEntry(object font, object dxFont, object info)
        {
            Microsoft.DirectX.Direct3D.Font deviceFont = (Microsoft.DirectX.Direct3D.Font)dxFont;
            lock (deviceFont)
            {
                __DisposeFontArgs args = (__DisposeFontArgs)info;
                if (deviceFont.Disposed || deviceFont.UnmanagedComPointer == IntPtr.Zero)
                {
                    if (!args.DisposedList.Contains(deviceFont))
                    {
                        args.DisposedList.Add(deviceFont);
                    }
                    return;
                }
                if (deviceFont.Device == args.Device)
                {
                    deviceFont.Dispose();
                    args.DisposedList.Add(deviceFont);
                }
            }
        }

        /// <summary>
        /// Disposes every pooled font created on the device. The collected objects are passed to
        /// fontPool.Remove only after the foreach ends, because a Hashtable cannot be changed while
        /// it is being enumerated.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static void DisposeFonts(Device device)
        {
            lock (fontPool.SyncRoot)
            {
                ArrayList disposedList = new ArrayList();
                __DisposeFontArgs args = new __DisposeFontArgs();
                args.Device = device;
                args.DisposedList = disposedList;
                foreach (DictionaryEntry entry in fontPool)
                {
                    __DisposeFontPoolEntry(entry.Key, entry.Value, args);
                }
                foreach (object disposed in disposedList)
                {
                    fontPool.Remove(disposed);
                }
            }
        }

        /// <summary>
        /// Empties only texturePool; texturePoolPersist keeps its entries, so source locations stay
        /// known.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void ClearTexturePool()
        {
            lock (texturePool.SyncRoot)
            {
                texturePool.Clear();
            }
        }

        /// <summary>
        /// Passes the texture to texturePool.RemoveValue; texturePoolPersist is not touched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void RemoveFromTexturePool(Texture texture)
        {
            lock (texturePool.SyncRoot)
            {
                texturePool.RemoveValue(texture);
            }
        }

        /// <summary>
        /// Removes the object from every device's list, so a later DisposeDeviceObjects call no
        /// longer disposes it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void UnregisterDeviceObject(XDisposableObject value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (commonPool.SyncRoot)
            {
                foreach (DictionaryEntry entry in commonPool)
                {
                    FastArray<XDisposableObject> objects = (FastArray<XDisposableObject>)entry.Value;
                    objects.Remove(value);
                }
            }
        }

        /// <summary>
        /// Adds an object to its device's list, creating the list on first use; registering the
        /// same object twice keeps one entry. A disposed device is rejected.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void RegisterDeviceObject(Device device, XDisposableObject value)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            if (device.Disposed)
            {
                throw new ObjectDisposedException("device");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (commonPool.SyncRoot)
            {
                FastArray<XDisposableObject> objects = (FastArray<XDisposableObject>)commonPool[device];
                if (objects == null)
                {
                    objects = new FastArray<XDisposableObject>();
                    commonPool[device] = objects;
                }
                if (!objects.Contains(value))
                {
                    objects.Add(value);
                }
            }
        }

        /// <summary>
        /// Disposes each object registered for the device that is not already disposed, holding the
        /// object's SyncRoot, then clears the list and drops the device entry. A device with
        /// nothing registered is ignored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void DisposeDeviceObjects(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            lock (commonPool.SyncRoot)
            {
                FastArray<XDisposableObject> objects = (FastArray<XDisposableObject>)commonPool[device];
                if (objects != null)
                {
                    foreach (XDisposableObject item in objects)
                    {
                        lock (item.SyncRoot)
                        {
                            if (!item.IsDisposed)
                            {
                                item.Dispose();
                            }
                        }
                    }
                    objects.Clear(true);
                    commonPool.Remove(device);
                }
            }
        }

        /// <summary>
        /// Both mesh pools are cleared under meshPool's lock.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void ClearMeshPool()
        {
            lock (meshPool.SyncRoot)
            {
                meshPool.Clear();
                animMeshPool.Clear();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void RemoveFromMeshPool(XMaterialMesh mesh)
        {
            lock (meshPool.SyncRoot)
            {
                meshPool.RemoveValue(mesh);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void RemoveFromMeshPool(XAnimationMesh mesh)
        {
            lock (meshPool.SyncRoot)
            {
                animMeshPool.RemoveValue(mesh);
            }
        }

        /// <summary>
        /// Clears meshes and textures; fonts, device objects and texturePoolPersist are left as
        /// they are.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static void ClearPools()
        {
            ClearMeshPool();
            ClearTexturePool();
        }

        /// <summary>
        /// Reverse lookup in texturePoolPersist: returns the source location the texture was pooled
        /// under, or null for a texture that was never pooled.
        /// </summary>
        public static IXResourceLocation GetTextureResourceLocation(Texture texture)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            lock (texturePool.SyncRoot)
            {
                XPooledTextureKey poolKey = texturePoolPersist.GetKey(texture);
                if (poolKey != null)
                {
                    return (IXResourceLocation)poolKey.Source;
                }
                return null;
            }
        }

        /// <summary>
        /// Re-keys a texture to a new source location. If the texture is in texturePool, its key is
        /// removed from both pools and its color key carried over; otherwise Color.Empty is used.
        /// The texture is then stored under the new key in both pools, so later loads of that
        /// location return it.
        /// </summary>
        public static void SetTextureResourceLocation(Texture texture, IXResourceLocation location)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            if (texture.Disposed)
            {
                throw new ObjectDisposedException("texture");
            }
            lock (texturePool.SyncRoot)
            {
                XPooledTextureKey poolKey = texturePool.GetKey(texture);
                if (poolKey != null)
                {
                    texturePool.Remove(poolKey);
                    texturePoolPersist.Remove(poolKey);
                    poolKey = new XPooledTextureKey(location, poolKey.KeyColor);
                }
                else
                {
                    poolKey = new XPooledTextureKey(location, Color.Empty);
                }
                texturePool[poolKey] = texture;
                texturePoolPersist[poolKey] = texture;
            }
        }

        /// <summary>
        /// Dispose returns at once if it has already run, so an earlier explicit call is not
        /// repeated.
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            Dispose();
        }

        // Class _Vector3
        private class _Vector3
        {
            // Fields
            public float X;
            public float Y;
            public float Z;

            // Constructors
            public _Vector3()
            {
            }

            /// <summary>
            /// Mutable triple used by both loaders for positions, texture coordinates (Z left at 0)
            /// and normals. In OBJ vertex records, a null slot means the face gave no such
            /// component.
            /// </summary>
            public _Vector3(float x, float y, float z)
            {
                this.X = x;
                this.Y = y;
                this.Z = z;
            }
        }

        // Class LoaderOBJ
        private class LoaderOBJ
        {
            // Fields
            private int filePositionLine;
            /// <summary>
            /// currentLine and filePositionLine are kept in fields so that error messages can name
            /// the OBJ line that failed.
            /// </summary>
            private string currentLine;
            private TextReader reader;

            // Constructor LoaderOBJ
            public LoaderOBJ()
            {
            }
            
            // Methods
            // Private void InitMaterial(XMaterial pMaterial)
            private void InitMaterial(XMaterial pMaterial)
            {
                // Defaults for a material first named by usemtl: ambient 51/255 (0.2), diffuse
                // 204/255 (0.8) and white specular. A matching newmtl block in the material
                // library can overwrite them.
                pMaterial.AmbientColor = Color.FromArgb(51, 51, 51);
                pMaterial.DiffuseColor = Color.FromArgb(204, 204, 204);
                pMaterial.SpecularColor = Color.FromArgb(255, 255, 255);
            }
            
            // Private string GetNextArg(string[] args, ref int cur, bool requiredArgument)
            private string GetNextArg(string[] args, ref int cur, bool requiredArgument)
            {
                // Moves cur past the empty tokens left by repeated spaces and returns the next
                // non-blank one. Example: "v  1 2" splits into v, an empty token, 1 and 2;
                // starting from cur -1, the calls return v at 0 and then 1 at 2. When the tokens
                // run out, it returns null, or throws IOException with the position and line if
                // requiredArgument is set.
                cur++;
                while (args.Length > cur)
                {
                    if (args[cur] != null && (args[cur].Trim().Length > 0))
                    {
                        return args[cur];
                    }
                    cur++;
                }
                if (requiredArgument)
                {
                    throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Argument at position {0} is required at line {1}.", new object[] { cur, filePositionLine }));
                }
                return null;
            }
            
            // Public XMaterialMesh ReadFile(TextReader reader, string sourceDirectory)
            public unsafe XMaterialMesh ReadFile(TextReader reader, string sourceDirectory)
            {
                // Parses OBJ text in one pass into shared position, texel and normal lists plus
                // per-corner vertex records. It then reads the material library if one was named,
                // and finally builds a Direct3D mesh with 16-bit indices and one attribute per
                // triangle, taken from the material active when that face was read.
                if (reader == null)
                {
                    throw new ArgumentNullException("reader");
                }
                this.reader = reader;
                FastArray<int> faceMatOffsets = new FastArray<int>();
                FastArray<int> faceIndices = new FastArray<int>();
                FastArray<_Vector3> vertNormals = new FastArray<_Vector3>();
                FastArray<_Vector3> vertTexels = new FastArray<_Vector3>();
                FastArray<_Vector3> vertPositions = new FastArray<_Vector3>();
                FastArray<XMaterial> materials = new FastArray<XMaterial>();
                XMaterial currentMaterial = null;
                // Each face corner gets its own record of [position, texel, normal] references, so
                // vertices are not shared between faces and the mesh has one vertex per corner.
                FastArray<_Vector3[]> vertexData = new FastArray<_Vector3[]>();
                Hashtable materialNames = new Hashtable();
                // Index into materials for the faces that follow; it stays 0 until the first
                // usemtl.
                int faceMatOffset = 0;
                string mtlFileName = null;
                this.filePositionLine = 0;
                while (true)
                {
                    string line = reader.ReadLine();
                    this.currentLine = line;
                    this.filePositionLine++;
                    if (line == null)
                    {
                        break;
                    }
                    // Everything from the first # onward is dropped before the line is split.
                    if (line.IndexOf('#') != -1)
                    {
                        line = line.Substring(0, line.IndexOf('#'));
                    }
                    line = line.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    // Splitting on single spaces keeps empty tokens. GetNextArg skips them, while
                    // the string.Join calls for names keep them, so inner spacing in a name is
                    // preserved.
                    string[] args = line.Split(new char[] { ' ' });
                    int argIndex = -1;
                    string keyword = this.GetNextArg(args, ref argIndex, false);
                    if (keyword == null)
                    {
                        continue;
                    }
                    switch (keyword)
                    {
                        case "#":
                            break;

                        case "v":
                        {
                            try
                            {
                                // Coordinates are parsed with the invariant culture, so a period
                                // is the decimal separator whatever the user's locale; extra
                                // values on the line are ignored.
                                float x = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                float y = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                float z = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                vertPositions.Add(new _Vector3(x, y, z));
                            }
                            catch (Exception exception)
                            {
                                throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                            }
                            break;
                        }

                        case "vt":
                        {
                            try
                            {
                                float u = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                float v = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                // Only u and v are read; a third texture coordinate, if present,
                                // is ignored and Z stays 0.
                                vertTexels.Add(new _Vector3(u, v, 0f));
                            }
                            catch (Exception exception)
                            {
                                throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                            }
                            break;
                        }

                        case "vn":
                        {
                            try
                            {
                                float x = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                float y = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                float z = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                vertNormals.Add(new _Vector3(x, y, z));
                            }
                            catch (Exception exception)
                            {
                                throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                            }
                            break;
                        }

                        case "f":
                        {
                            int vertexCount = 0;
                            // vertexStart is the record index of this face's first corner; the
                            // triangle indices below are offsets from it.
                            int vertexStart = vertexData.Count;
                            while (true)
                            {
                                _Vector3[] vertex = new _Vector3[3];
                                string vertexArg = this.GetNextArg(args, ref argIndex, false);
                                if (vertexArg == null)
                                {
                                    break;
                                }
                                string[] parts = vertexArg.Split(new char[] { '/' });
                                if (parts == null || parts.Length == 0)
                                {
                                    throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse vertex data '{0}' at line {1}.", new object[] { vertexArg, this.filePositionLine }));
                                }
                                int positionIndex;
                                try
                                {
                                    // Only positive 1-based indices are accepted. Zero, negative
                                    // (relative) indices and values beyond the vertices read so
                                    // far raise IOException.
                                    positionIndex = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
                                }
                                catch (Exception exception)
                                {
                                    throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse vertex data '{0}' at line {1}.", new object[] { parts[0].Trim(), this.filePositionLine }), exception);
                                }
                                if (positionIndex <= 0 || positionIndex > vertPositions.Count)
                                {
                                    throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Vertex index {0} at line {1} is out of range.", new object[] { positionIndex, this.filePositionLine }));
                                }
                                vertex[0] = vertPositions[positionIndex - 1];
                                // The accepted forms are p, p/t, p/t/n and p//n; an empty middle
                                // part leaves the texel null.
                                if (parts.Length > 1)
                                {
                                    string part = parts[1].Trim();
                                    if (part.Length > 0)
                                    {
                                        int texelIndex;
                                        try
                                        {
                                            texelIndex = int.Parse(part, CultureInfo.InvariantCulture);
                                        }
                                        catch (Exception exception)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse vertex data '{0}' at line {1}.", new object[] { part, this.filePositionLine }), exception);
                                        }
                                        if (texelIndex <= 0 || texelIndex > vertTexels.Count)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Texel index {0} at line {1} is out of range.", new object[] { texelIndex, this.filePositionLine }));
                                        }
                                        vertex[1] = vertTexels[texelIndex - 1];
                                    }
                                    if (parts.Length > 2)
                                    {
                                        part = parts[2].Trim();
                                        if (part.Length > 0)
                                        {
                                            int normalIndex;
                                            try
                                            {
                                                normalIndex = int.Parse(part, CultureInfo.InvariantCulture);
                                            }
                                            catch (Exception exception)
                                            {
                                                throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse vertex data '{0}' at line {1}.", new object[] { part, this.filePositionLine }), exception);
                                            }
                                            if (normalIndex <= 0 || normalIndex > vertNormals.Count)
                                            {
                                                throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Normal index {0} at line {1} is out of range.", new object[] { normalIndex, this.filePositionLine }));
                                            }
                                            vertex[2] = vertNormals[normalIndex - 1];
                                        }
                                    }
                                }
                                vertexCount++;
                                vertexData.Add(vertex);
                            }
                            // A face needs at least three corners; a face with one or two throws
                            // InvalidOperationException.
                            if (vertexCount <= 2)
                            {
                                throw new InvalidOperationException(string.Format(CultureInfo.CurrentUICulture, "There are only {0} vertices. At least 3 are required at line {1}.", new object[] { vertexCount, this.filePositionLine }));
                            }
                            // A polygon with n corners yields n-2 triangles. For example, a quad
                            // at records 10 to 13 gives (10, 11, 12) and (10, 12, 13), and each
                            // triangle records the current material offset.
                            for (int triangle = 1; triangle + 1 < vertexCount; triangle++)
                            {
                                // Each case adds the triangle at that position in the polygon,
                                // fanned around the first vertex. Triangles after the fourth use
                                // the last case.
                                switch (triangle - 1)
                                {
                                    case 0:
                                        faceIndices.Add(vertexStart + triangle - 1);
                                        faceIndices.Add(vertexStart + triangle);
                                        faceIndices.Add(vertexStart + triangle + 1);
                                        break;

                                    case 1:
                                        faceIndices.Add(vertexStart + triangle - 2);
                                        faceIndices.Add(vertexStart + triangle);
                                        faceIndices.Add(vertexStart + triangle + 1);
                                        break;

                                    case 2:
                                        faceIndices.Add(vertexStart);
                                        faceIndices.Add(vertexStart + triangle);
                                        faceIndices.Add(vertexStart + triangle + 1);
                                        break;

                                    case 3:
                                    default:
                                        faceIndices.Add(vertexStart);
                                        faceIndices.Add(vertexStart + triangle);
                                        faceIndices.Add(vertexStart + triangle + 1);
                                        break;
                                }
                                faceMatOffsets.Add(faceMatOffset);
                            }
                            break;
                        }

                        case "mtllib":
                            // The rest of the line after the keyword is the library name; when
                            // there are several mtllib lines, the last one wins.
                            mtlFileName = string.Join(" ", args, argIndex + 1, args.Length - argIndex - 1);
                            break;

                        case "usemtl":
                        {
                            // Each usemtl appends an entry, even for a name seen before, reusing
                            // the same XMaterial object. Example: usemtl A, B, A gives materials
                            // [A, B, A] and offsets 0, 1 and 2 for the faces after each.
                            string materialName = string.Join(" ", args, argIndex + 1, args.Length - argIndex - 1);
                            currentMaterial = (XMaterial)materialNames[materialName];
                            if (currentMaterial != null)
                            {
                                faceMatOffset = materials.Count;
                                materials.Add(currentMaterial);
                                break;
                            }
                            currentMaterial = new XMaterial();
                            faceMatOffset = materials.Count;
                            this.InitMaterial(currentMaterial);
                            materialNames[materialName] = currentMaterial;
                            materials.Add(currentMaterial);
                            break;
                        }

                        default:
                            // Keywords not handled above, such as o, g or s, are written to the
                            // trace and skipped.
                            Trace.WriteLine("Cannot parse " + keyword);
                            break;
                    }
                }
                // The material library is looked for next to the OBJ file first, then through
                // XFileResourceLocator.FindFile; when neither finds it, the materials keep their
                // defaults.
                if (mtlFileName != null)
                {
                    string mtlPath = null;
                    if (sourceDirectory != null)
                    {
                        mtlPath = Path.Combine(sourceDirectory, mtlFileName);
                        if (!File.Exists(mtlPath))
                        {
                            mtlPath = null;
                        }
                    }
                    if (mtlPath == null)
                    {
                        mtlPath = XFileResourceLocator.FindFile(mtlFileName);
                    }
                    if (mtlPath != null)
                    {
                        using (TextReader mtlReader = new StreamReader(mtlPath))
                        {
                            while (true)
                            {
                                string line = mtlReader.ReadLine();
                                if (line == null)
                                {
                                    break;
                                }
                                line = line.Trim();
                                if (line.Length == 0)
                                {
                                    continue;
                                }
                                string[] args = line.Split(new char[] { ' ' });
                                int argIndex = -1;
                                string keyword = this.GetNextArg(args, ref argIndex, false);
                                if (keyword == null)
                                {
                                    continue;
                                }
                                switch (keyword)
                                {
                                    case "newmtl":
                                        // newmtl selects a material already created by usemtl, or a
                                        // spare one when no usemtl names it.
                                        // The following Ka/Kd/Ks lines apply to that material.
                                        currentMaterial = (XMaterial)materialNames[string.Join(" ", args, argIndex + 1, args.Length - argIndex - 1)] ?? new XMaterial();
                                        break;

                                    case "Ka":
                                    {
                                        try
                                        {
                                            // Components in the range 0 to 1 are scaled by 255 and
                                            // truncated, so 0.5 becomes 127 and 1.0 becomes 255.
                                            byte red = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            byte green = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            byte blue = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            currentMaterial.AmbientColor = Color.FromArgb(red, green, blue);
                                        }
                                        catch (Exception exception)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                                        }
                                        break;
                                    }

                                    case "d":
                                    case "Tr":
                                    {
                                        try
                                        {
                                            // Both d and Tr store their value directly in AlphaF.
                                            float alpha = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                            currentMaterial.AlphaF = alpha;
                                        }
                                        catch (Exception exception)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                                        }
                                        break;
                                    }

                                    case "Kd":
                                    {
                                        try
                                        {
                                            byte red = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            byte green = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            byte blue = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            currentMaterial.DiffuseColor = Color.FromArgb(red, green, blue);
                                        }
                                        catch (Exception exception)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                                        }
                                        break;
                                    }

                                    case "Ks":
                                    {
                                        try
                                        {
                                            byte red = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            byte green = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            byte blue = (byte)(float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture) * 255f);
                                            currentMaterial.SpecularColor = Color.FromArgb(red, green, blue);
                                        }
                                        catch (Exception exception)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                                        }
                                        break;
                                    }

                                    case "Ns":
                                    {
                                        try
                                        {
                                            // The Ns exponent is copied into SpecularSharpness
                                            // unchanged.
                                            float sharpness = float.Parse(this.GetNextArg(args, ref argIndex, true), CultureInfo.InvariantCulture);
                                            currentMaterial.SpecularSharpness = sharpness;
                                        }
                                        catch (Exception exception)
                                        {
                                            throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Cannot parse line '{0}' at line {1}.", new object[] { this.currentLine, this.filePositionLine }), exception);
                                        }
                                        break;
                                    }

                                    case "map_Kd":
                                    {
                                        try
                                        {
                                            // Texture names are resolved like the library: next to
                                            // the source first, then with FindFile. Thread abort
                                            // and interrupt exceptions propagate; any other
                                            // failure is logged and leaves the layer without a
                                            // texture, and the mesh still loads.
                                            string textureName = string.Join(" ", args, argIndex + 1, args.Length - argIndex - 1);
                                            string texturePath = null;
                                            if (sourceDirectory != null)
                                            {
                                                texturePath = Path.Combine(sourceDirectory, textureName);
                                                if (!File.Exists(texturePath))
                                                {
                                                    texturePath = null;
                                                }
                                            }
                                            if (texturePath == null)
                                            {
                                                texturePath = XFileResourceLocator.FindFile(textureName);
                                            }
                                            if (texturePath != null)
                                            {
                                                currentMaterial.Layers[0].Texture = XSpace.CreateTexture(texturePath);
                                            }
                                        }
                                        catch (XThreadAbortException)
                                        {
                                            throw;
                                        }
                                        catch (ThreadAbortException)
                                        {
                                            throw;
                                        }
                                        catch (ThreadInterruptedException)
                                        {
                                            throw;
                                        }
                                        catch (Exception exception)
                                        {
                                            ErrorReportingLogger.ReportNonfatalException(exception);
                                            currentMaterial.Layers[0].Texture = null;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // The mesh is created on the default screen's device with a position, a normal and
                // one texture coordinate per vertex, matching the PositionNormalTextured struct
                // written below.
                XScreen screen = XSpace.DefaultScreen;
                screen.CheckDevicePrepared();
                Microsoft.DirectX.Direct3D.Mesh mesh = new Microsoft.DirectX.Direct3D.Mesh(faceIndices.Count / 3, vertexData.Count, screen.MeshCreationFlags, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, XSpace.DefaultScreen.Device);
                GraphicsStream stream = mesh.LockVertexBuffer(LockFlags.None);
                CustomVertex.PositionNormalTextured vertexItem = new CustomVertex.PositionNormalTextured();
                for (int index = 0; index < vertexData.Count; index++)
                {
                    // Missing position, normal or texel components are written as zeros.
                    _Vector3 vector = vertexData[index][0];
                    if (vector == null)
                    {
                        vertexItem.X = vertexItem.Y = vertexItem.Z = 0f;
                    }
                    else
                    {
                        vertexItem.X = vector.X;
                        vertexItem.Y = vector.Y;
                        vertexItem.Z = vector.Z;
                    }
                    vector = vertexData[index][2];
                    if (vector == null)
                    {
                        vertexItem.Nx = 0f;
                        vertexItem.Ny = 0f;
                        vertexItem.Nz = 0f;
                    }
                    else
                    {
                        vertexItem.Nx = vector.X;
                        vertexItem.Ny = vector.Y;
                        vertexItem.Nz = vector.Z;
                    }
                    vector = vertexData[index][1];
                    if (vector == null)
                    {
                        vertexItem.Tu = 0f;
                        vertexItem.Tv = 0f;
                    }
                    else
                    {
                        vertexItem.Tu = vector.X;
                        vertexItem.Tv = vector.Y;
                    }
                    GraphicsStreamUtility.Write(stream, &vertexItem);
                }
                mesh.UnlockVertexBuffer();
                stream.Dispose();
                vertexData.Clear(false);
                stream = mesh.LockIndexBuffer(LockFlags.None);
                for (int index = 0; index < faceIndices.Count; index++)
                {
                    // Indices are written as 16-bit values.
                    GraphicsStreamUtility.Write(stream, (ushort)faceIndices[index]);
                }
                mesh.UnlockIndexBuffer();
                stream.Dispose();
                faceIndices.Clear(false);
                int[] attributeBuffer = mesh.LockAttributeBufferArray(LockFlags.None);
                // Attribute entries are copied up to the shorter of the two lengths.
                for (int index = 0; (index < faceMatOffsets.Count) && (index < attributeBuffer.Length); index++)
                {
                    attributeBuffer[index] = faceMatOffsets[index];
                }
                mesh.UnlockAttributeBuffer(attributeBuffer);
                int[] adjacency = new int[mesh.NumberFaces * 3];
                // Adjacency built with an epsilon of 1e-6 feeds OptimizeInPlace, which sorts faces
                // by attribute, so subsets are contiguous, and reorders them for the vertex cache.
                mesh.GenerateAdjacency(1E-06f, adjacency);
                mesh.OptimizeInPlace(MeshFlags.OptimizeAttributeSort | MeshFlags.OptimizeVertexCache, adjacency);
                // At least one subset slot is allocated, even when the file used no materials.
                XMaterialMesh materialMesh = new XMaterialMesh(mesh, (materials.Count == 0) ? 1 : materials.Count);
                for (int index = 0; index < materialMesh.Subsets.Length; index++)
                {
                    // Each subset's material index is read from faceMatOffsets at the subset's
                    // FaceStart; an index outside the materials list leaves that subset without a
                    // material.
                    int materialIndex = faceMatOffsets[materialMesh.Subsets[index].FaceStart];
                    if ((materialIndex >= 0) && (materials.Count > materialIndex))
                    {
                        materialMesh.Subsets[index].Material = materials[materialIndex];
                    }
                }
                faceMatOffsets.Clear(false);
                return materialMesh;
            }
        }
        
        // Class Loader3DS
        private class Loader3DS
        {
            // Fields
            private Hashtable materialNames;
            /// <summary>
            /// Point count of the last POINT_ARRAY chunk; the constructor starts the counts at -1
            /// before any chunk sets them.
            /// </summary>
            private short curVertexCount;
            private int facesCount;
            private int coordinatsCount;
            private string _directory;
            /// <summary>
            /// Transform from the last MESH_MATRIX chunk read, applied to the whole mesh at the
            /// end; it stays identity when the file has none.
            /// </summary>
            private Matrix meshTransform;
            private FastArray<_Vector3> positions;
            private FastArray<short> indices;
            private FastArray<_Vector3> texCoords;
            private FastArray<XMaterial> materials;
            private FastArray<int> attributes;
            private XMaterial currentMaterial;
            /// <summary>
            /// Attribute id written for the faces of the current MSH_MAT_GROUP: the index its
            /// material received in materials.
            /// </summary>
            private int currentSubsetId;
            /// <summary>
            /// Index in positions where the current object's points start. All objects share one
            /// vertex list, so that object's face indices are offset by this value.
            /// </summary>
            private short vertexStart;
            private short faceStart;
            /// <summary>
            /// Points added since the last NAMED_OBJECT; the total is added to vertexStart when the
            /// next object begins.
            /// </summary>
            private short vertexCount;
            
            // Constructor Loader3DS
            public Loader3DS()
            {
                // ReadFile resets the lists and most of the state, but the -1 counts and the
                // vertexStart and vertexCount totals are set only here. CreateMeshFrom3ds
                // therefore uses a new instance for each file.
                this.meshTransform = new Matrix();
                this.curVertexCount = -1;
                this.facesCount = -1;
                this.coordinatsCount = -1;
            }
            
            // Methods
            // Public XMaterialMesh ReadFile(BinaryReader r, string sourceDirectory)
            public unsafe XMaterialMesh ReadFile(BinaryReader r, string sourceDirectory)
            {
                // Reads chunks until the reader reports no more characters, then checks every face
                // index against the collected points before building the mesh. The mesh is built
                // as in the OBJ loader, except that normals are computed after optimization and
                // the stored transform is applied at the end.
                this._directory = sourceDirectory;
                this.texCoords = new FastArray<_Vector3>();
                this.materialNames = new Hashtable();
                this.materials = new FastArray<XMaterial>();
                this.currentSubsetId = 0;
                this.currentMaterial = null;
                this.meshTransform = Matrix.Identity;
                this.attributes = new FastArray<int>();
                this.indices = new FastArray<short>();
                this.positions = new FastArray<_Vector3>();
                // PeekChar returns -1 at the end of the stream. Each ReadChunk call consumes one
                // chunk header plus either its payload or, for container chunks, nothing more.
                while (r.PeekChar() != -1)
                {
                    this.ReadChunk(r);
                }
                for (int index = 0; index < this.indices.Count; index++)
                {
                    // The short is reinterpreted as unsigned before the check, so -1 becomes 65535
                    // and is rejected unless that many points exist.
                    ushort vertexIndex = (ushort)this.indices[index];
                    if (vertexIndex >= this.positions.Count)
                    {
                        throw new IOException(string.Format(CultureInfo.CurrentUICulture, "Vertex index {0} is out of range.", new object[] { vertexIndex }));
                    }
                }
                XScreen defaultScreen = XSpace.DefaultScreen;
                XSpace.DefaultScreen.CheckDevicePrepared();
                Microsoft.DirectX.Direct3D.Mesh mesh = new Microsoft.DirectX.Direct3D.Mesh(this.indices.Count / 3, this.positions.Count, defaultScreen.MeshCreationFlags, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, XSpace.DefaultScreen.Device);
                Microsoft.DirectX.GraphicsStream gstream = mesh.LockVertexBuffer(LockFlags.None);
                Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalTextured data = new Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalTextured();
                for (int index = 0; index < this.positions.Count; index++)
                {
                    _Vector3 vector = this.positions[index];
                    if (vector == null)
                    {
                        data.X = data.Y = data.Z = 0f;
                    }
                    else
                    {
                        data.X = vector.X;
                        data.Y = vector.Y;
                        data.Z = vector.Z;
                    }
                    // Normals start at zero and are filled by ComputeNormals after the mesh is
                    // optimized.
                    data.Nx = 0f;
                    data.Ny = 0f;
                    data.Nz = 0f;
                    // texCoords can be shorter than positions when the last objects had no mapping
                    // coordinates; those vertices get (0, 0).
                    vector = (this.texCoords.Count <= index) ? null : this.texCoords[index];
                    if (vector == null)
                    {
                        data.Tu = 0f;
                        data.Tv = 0f;
                    }
                    else
                    {
                        data.Tu = vector.X;
                        data.Tv = vector.Y;
                    }
                    GraphicsStreamUtility.Write(gstream, &data);
                }
                mesh.UnlockVertexBuffer();
                gstream.Dispose();
                this.positions.Clear(false);
                gstream = mesh.LockIndexBuffer(LockFlags.None);
                for (int index = 0; index < this.indices.Count; index++)
                {
                    GraphicsStreamUtility.Write(gstream, (ushort) this.indices[index]);
                }
                mesh.UnlockIndexBuffer();
                gstream.Dispose();
                this.indices.Clear(false);
                int[] attributes = mesh.LockAttributeBufferArray(LockFlags.None);
                for (int index = 0; (index < this.attributes.Count) && (index < attributes.Length); index++)
                {
                    attributes[index] = this.attributes[index];
                }
                mesh.UnlockAttributeBuffer(attributes);
                int[] destination = new int[mesh.NumberFaces * 3];
                mesh.GenerateAdjacency(1E-06f, destination);
                mesh.OptimizeInPlace(MeshFlags.OptimizeAttributeSort | MeshFlags.OptimizeVertexCache, destination);
                mesh.ComputeNormals();
                XMaterialMesh materialMesh = new XMaterialMesh(mesh, (this.materials.Count == 0) ? 1 : this.materials.Count);
                for (int index = 0; index < materialMesh.Subsets.Length; index++)
                {
                    // A subset whose attribute id has no material entry keeps no material. An
                    // entry can also be null when a MSH_MAT_GROUP named an unknown material.
                    if (materialMesh.Subsets[index].AttributeId < this.materials.Count)
                    {
                        materialMesh.Subsets[index].Material = this.materials[materialMesh.Subsets[index].AttributeId];
                    }
                }
                // The transform is applied to the whole mesh after the subsets are set, so in a
                // file with several objects, the last matrix read applies to all of them.
                materialMesh.Transform(this.meshTransform);
                return materialMesh;
            }
            
            // Private long ReadChunk(BinaryReader r)
            private long ReadChunk(BinaryReader r)
            {
                // Reads one chunk: a 2-byte id, then a 4-byte length that includes the 6 header
                // bytes. Container chunks are entered by reading only the header, so their
                // children are read as the next chunks of the same flat loop. Unknown chunks are
                // skipped whole, children included.
                ushort chunkId = r.ReadUInt16();
                int chunkLength = r.ReadInt32();
                switch (chunkId)
                {
                    case ChunkIds.M3D_VERSION:
                    case ChunkIds.MESH_VERSION:
                    case ChunkIds.MASTER_SCALE:
                        // These payloads are a single 4-byte value, read and discarded.
                        r.ReadInt32();
                        break;

                    case ChunkIds.MMAGIC:
                    case ChunkIds.N_TRI_OBJ:
                    case ChunkIds.M3DMAGIC:
                    case ChunkIds.MAT_WIRE:
                    case ChunkIds.MAT_TEXMAP:
                        break;

                    case ChunkIds.NAMED_OBJECT:
                        // The object name is read and dropped. Starting a new object moves
                        // vertexStart past the previous object's points and pads texCoords with
                        // nulls, so coordinate i still belongs to point i. For example, if the
                        // previous object had 10 points and no mapping coordinates, texCoords gets
                        // 10 nulls here.
                        this.ReadString(r);
                        this.vertexStart += this.vertexCount;
                        this.vertexCount = 0;
                        while (this.texCoords.Count < this.positions.Count)
                        {
                            this.texCoords.Add(null);
                        }
                        break;

                    case ChunkIds.POINT_ARRAY:
                        // The point count is a signed 16-bit value, and each point is three 4-byte
                        // floats.
                        this.curVertexCount = r.ReadInt16();
                        this.vertexCount += this.curVertexCount;
                        for (int index = 0; index < this.curVertexCount; index++)
                        {
                            _Vector3 position = new _Vector3();
                            position.X = r.ReadSingle();
                            position.Y = r.ReadSingle();
                            position.Z = r.ReadSingle();
                            this.positions.Add(position);
                        }
                        break;

                    case ChunkIds.FACE_ARRAY:
                        this.faceStart = (short)this.indices.Count;
                        this.facesCount = r.ReadInt16();
                        for (int index = 0; index < this.facesCount; index++)
                        {
                            short a = r.ReadInt16();
                            short b = r.ReadInt16();
                            short c = r.ReadInt16();
                            // The fourth 16-bit value of each face is read and ignored.
                            r.ReadInt16();
                            // Example: with vertexStart at 10, a face 0, 1, 2 becomes 10, 11, 12
                            // in the shared index list.
                            this.indices.Add((short)(a + this.vertexStart));
                            this.indices.Add((short)(b + this.vertexStart));
                            this.indices.Add((short)(c + this.vertexStart));
                        }
                        break;

                    case ChunkIds.TRI_MAPPINGCOORS:
                        this.coordinatsCount = r.ReadInt16();
                        for (int index = 0; index < this.coordinatsCount; index++)
                        {
                            float u = r.ReadSingle();
                            float v = r.ReadSingle();
                            _Vector3 texture = new _Vector3();
                            texture.X = u;
                            texture.Y = v;
                            this.texCoords.Add(texture);
                        }
                        break;

                    case ChunkIds.MSH_MAT_GROUP:
                    {
                        string materialName = this.ReadString(r);
                        this.currentSubsetId = this.materials.Count;
                        // The material is looked up by name among the MAT_NAME entries read so
                        // far, and an unknown name adds null. The listed face numbers are read but
                        // not used: one attribute is appended per listed face, in chunk order.
                        // Example: group A listing 2 faces, then group B listing 1, gives
                        // attributes 0, 0, 1.
                        this.materials.Add((XMaterial)this.materialNames[materialName]);
                        short faceCount = r.ReadInt16();
                        for (int index = 0; index < faceCount; index++)
                        {
                            r.ReadInt16();
                            this.attributes.Add(this.currentSubsetId);
                        }
                        break;
                    }

                    case ChunkIds.MESH_MATRIX:
                        // Twelve floats fill the upper 3 by 3 part row by row, then the
                        // translation row M41 to M43. The fourth column keeps the identity values
                        // set in ReadFile.
                        this.meshTransform.M11 = r.ReadSingle();
                        this.meshTransform.M12 = r.ReadSingle();
                        this.meshTransform.M13 = r.ReadSingle();
                        this.meshTransform.M21 = r.ReadSingle();
                        this.meshTransform.M22 = r.ReadSingle();
                        this.meshTransform.M23 = r.ReadSingle();
                        this.meshTransform.M31 = r.ReadSingle();
                        this.meshTransform.M32 = r.ReadSingle();
                        this.meshTransform.M33 = r.ReadSingle();
                        this.meshTransform.M41 = r.ReadSingle();
                        this.meshTransform.M42 = r.ReadSingle();
                        this.meshTransform.M43 = r.ReadSingle();
                        break;

                    case ChunkIds.MAT_ENTRY:
                        // Starts a new material; the MAT_ chunks that follow write into it until
                        // the next MAT_ENTRY.
                        this.currentMaterial = new XMaterial();
                        break;

                    case ChunkIds.MAT_NAME:
                    {
                        string materialName = this.ReadString(r);
                        // Registers the current material under its name for later MSH_MAT_GROUP
                        // lookups; a repeated name keeps the later material.
                        this.materialNames[materialName] = this.currentMaterial;
                        break;
                    }

                    case ChunkIds.MAT_AMBIENT:
                        // Each of these color chunks holds a nested color chunk, which
                        // ReadColorChunk decodes.
                        this.currentMaterial.AmbientColor = this.ReadColorChunk(r);
                        break;

                    case ChunkIds.MAT_DIFFUSE:
                        this.currentMaterial.DiffuseColor = this.ReadColorChunk(r);
                        break;

                    case ChunkIds.MAT_SPECULAR:
                        this.currentMaterial.SpecularColor = this.ReadColorChunk(r);
                        break;

                    case ChunkIds.MAT_MAP_USCALE:
                        // Texture map scale, offset and rotation go to the first layer of the
                        // current material.
                        this.currentMaterial.Layers[0].ScaleX = r.ReadSingle();
                        break;

                    case ChunkIds.MAT_MAP_VSCALE:
                        this.currentMaterial.Layers[0].ScaleY = r.ReadSingle();
                        break;

                    case ChunkIds.MAT_MAP_UOFFSET:
                        this.currentMaterial.Layers[0].OffsetX = r.ReadSingle();
                        break;

                    case ChunkIds.MAT_MAP_VOFFSET:
                        this.currentMaterial.Layers[0].OffsetY = r.ReadSingle();
                        break;

                    case ChunkIds.MAT_MAP_ANG:
                        this.currentMaterial.Layers[0].RotationDgr = r.ReadSingle();
                        break;

                    case ChunkIds.MAT_MAPNAME:
                    {
                        // Texture files are resolved next to the 3DS file first, then with
                        // FindFile. Failures other than thread abort or interrupt are logged and
                        // leave the layer without a texture.
                        string textureName = this.ReadString(r);
                        string path = null;
                        try
                        {
                            if (this._directory != null)
                            {
                                path = Path.Combine(this._directory, textureName);
                                if (!File.Exists(path))
                                {
                                    path = null;
                                }
                            }
                            if (path == null)
                            {
                                path = XFileResourceLocator.FindFile(textureName);
                            }
                            if (path != null)
                            {
                                this.currentMaterial.Layers[0].Texture = XSpace.CreateTexture(path);
                            }
                        }
                        catch (XThreadAbortException)
                        {
                            throw;
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (ThreadInterruptedException)
                        {
                            throw;
                        }
                        catch (Exception exception)
                        {
                            ErrorReportingLogger.ReportNonfatalException(exception);
                            this.currentMaterial.Layers[0].Texture = null;
                        }
                        break;
                    }

                    case ChunkIds.MAT_SHADING:
                        // Shading value 1 selects flat and 2 or 3 Gouraud; any other value leaves
                        // the material's shade mode unchanged.
                        switch (r.ReadInt16())
                        {
                            case 1:
                                this.currentMaterial.ShadeMode = ShadeMode.Flat;
                                break;

                            case 2:
                            case 3:
                                this.currentMaterial.ShadeMode = ShadeMode.Gouraud;
                                break;
                        }
                        break;

                    default:
                        // Skips the rest of an unhandled chunk: its length minus the 6 header
                        // bytes already read.
                        r.ReadBytes(chunkLength - 6);
                        break;
                }
                return chunkLength;
            }
            
            // Private Color ReadColorChunk(BinaryReader r)
            private Color ReadColorChunk(BinaryReader r)
            {
                // Reads a nested color chunk and ignores its length. Float colors are scaled by
                // 255 and truncated (0.5 gives 127), 24-bit colors are used byte for byte, and
                // alpha is always 255. Any other id throws NotSupportedException.
                ushort chunkId = r.ReadUInt16();
                r.ReadInt32();
                switch (chunkId)
                {
                    case ChunkIds.COLOR_F:
                    case ChunkIds.LIN_COLOR_F:
                        return Color.FromArgb(0xff, (byte)(r.ReadSingle() * 255f), (byte)(r.ReadSingle() * 255f), (byte)(r.ReadSingle() * 255f));

                    case ChunkIds.COLOR_24:
                    case ChunkIds.LIN_COLOR_24:
                        return Color.FromArgb(0xff, r.ReadByte(), r.ReadByte(), r.ReadByte());

                    default:
                        throw new NotSupportedException();
                }
            }
            
            // Private string ReadString(BinaryReader r)
            private string ReadString(BinaryReader r)
            {
                // Null-terminated string with no practical length limit.
                return this.ReadString(r, 0x7fffffff);
            }
            
            // Private string ReadString(BinaryReader r, int maxLength)
            private string ReadString(BinaryReader r, int maxLength)
            {
                // Reads characters through BinaryReader.ReadChar until a zero character; the
                // terminator is consumed but not added to the string.
                string text;
                char ch;
                text = "";
                for (ch = r.ReadChar(); (ch != '\0') && (maxLength-- > 0); ch = r.ReadChar())
                {
                    text += ch;
                }
                return text;
            }
            
            
            // Class ChunkIds
            private class ChunkIds
            {
                // Fields
                public const ushort MAT_ENTRY = 45055;
                /// <summary>
                /// Chunk ids compared with the 16-bit value at the start of each chunk, in
                /// ReadChunk and in ReadColorChunk.
                /// </summary>
                public const ushort MAT_NAME = 40960;
                public const ushort MAT_MAPNAME = 41728;
                public const ushort MAT_TEXMAP = 41472;
                public const ushort MAT_AMBIENT = 40976;
                public const ushort MAT_DIFFUSE = 40992;
                public const ushort MAT_SPECULAR = 41008;
                public const ushort MAT_SHADING = 41216;
                public const ushort MAT_WIRE = 41093;
                public const ushort MAT_MAP_USCALE = 41812;
                public const ushort MAT_MAP_VSCALE = 41814;
                public const ushort MAT_MAP_UOFFSET = 41816;
                public const ushort MAT_MAP_VOFFSET = 41818;
                public const ushort MAT_MAP_ANG = 41820;
                public const ushort MASTER_SCALE = 256;
                public const ushort AMBIENT_LIGHT = 8448;
                public const ushort MSH_MAT_GROUP = 16688;
                public const ushort MESH_MATRIX = 16736;
                public const ushort MMAGIC = 15677;
                public const ushort M3DMAGIC = 19789;
                public const ushort M3D_VERSION = 2;
                public const ushort SMAGIC = 11565;
                public const ushort LMAGIC = 11581;
                public const ushort MLIBMAGIC = 15786;
                public const ushort MATMAGIC = 15871;
                public const ushort MESH_VERSION = 15678;
                public const ushort NAMED_OBJECT = 16384;
                public const ushort N_TRI_OBJ = 16640;
                public const ushort POINT_ARRAY = 16656;
                public const ushort FACE_ARRAY = 16672;
                public const ushort TRI_MAPPINGCOORS = 16704;
                public const ushort N_DIRECT_LIGHT = 17920;
                public const ushort DL_SPOTLIGHT = 17936;
                public const ushort N_CAMERA = 18176;
                public const ushort COLOR_F = 16;
                public const ushort COLOR_24 = 17;
                public const ushort LIN_COLOR_F = 19;
                public const ushort LIN_COLOR_24 = 18;

                public ChunkIds()
                {
                }
            }
        }
        
        // Class XPooledTextureKey
        private class XPooledTextureKey : XKeyDecorator
        {
            // Fields
            private Color keyColor;
            
            // Constructor XPooledTextureKey
            public XPooledTextureKey(object source, Color keyColor) : base(source)
            {
                // Pool key pairing a source location with a color key, so one image loaded with
                // different color keys gets separate pooled textures.
                this.keyColor = keyColor;
            }
            
            // Methods
            // Protected override bool DecorateEquals(XKeyDecorator obj, bool sourceEquals)
            protected override bool DecorateEquals(XKeyDecorator obj, bool sourceEquals)
            {
                // Two keys match only when their sources match and their color keys are equal; the
                // cast assumes only XPooledTextureKey instances are compared.
                XSpace.XPooledTextureKey key1 = (XSpace.XPooledTextureKey) obj;
                return (sourceEquals && (key1.keyColor == this.keyColor));
            }
            
            // Protected override int DecorateGetHashCode(int sourceHashCode)
            protected override int DecorateGetHashCode(int sourceHashCode)
            {
                // XOR of the source hash and the color hash, consistent with the equality above:
                // equal keys give equal hashes.
                return (sourceHashCode ^ this.keyColor.GetHashCode());
            }
            
            
            // Properties
            public Color KeyColor
            {
                get
                {
                    return this.keyColor;
                }
            }
        }
        
        // Class __DisposeFontArgs
        private class __DisposeFontArgs
        {
            // Fields
            public IList DisposedList;
            /// <summary>
            /// Holds the device and the collecting list together, because __DisposeFontPoolEntry
            /// receives them as a single object argument.
            /// </summary>
            public Device Device;
        }
    }

}
