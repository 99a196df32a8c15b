using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
    /// <summary> XModel class specifically designed to load *.sgpm (XMeshModelConfigs) files
    /// but will also load *.x DX files.
    /// </summary>
    /// <seealso cref="XMeshModelConfigs"/>
    /// <seealso cref="XModel.GetModel(string, XModelFilter)"/>
    public class XMeshModel : XModel
    {

        /// <summary> string ".sgpm" returned</summary>
        public const string FileNameExtension = ".sgpm";
        /// <summary> string ".x" returned</summary>
        public const string FileNameExtension2 = ".x";


        private static IXModelFactory modelFactory;
        /// <summary> Gets a IXModelFactory factory for creating New XModelMesh.</summary>
        /// <value> IXModelFactory factory for creating New XModelMesh. </value>
        public static IXModelFactory ModelFactory
        {
            get
            {
                // The check and the assignment happen under one lock, so concurrent first calls
                // all get the same factory instance.
                lock (typeof(XMeshModel))
                {
                    if (modelFactory == null)
                    {
                        modelFactory = new __ModelFactory();
                    }
                    return modelFactory;
                }
            }
        }
        private class __ModelFactory : IXModelFactory
        {
            /// <summary>
            /// Callers use these extensions to choose this factory; they must match
            /// FileNameExtension and FileNameExtension2.
            /// </summary>
            private static readonly string[] exts = new string[] { ".sgpm", ".x" };
            public string[] ModelFileNameExtensions
            {
                get { return exts; }
            }
            public XModel CreateModel(XFileResourceLocator.Location location)
            {
                return new XMeshModel(location);
            }
        }


        internal object mesh;
        internal bool meshInitialized;
        internal bool hasFrames;
        internal bool hasAnimation;
        internal bool isInitializedHasX;

        /// <summary>
        /// One manager is shared by every mesh model. Its templates are registered once, in the
        /// static constructor, before any instance can parse a file.
        /// </summary>
        private static XFileManager fileManager = new XFileManager();


        static XMeshModel()
        {
            fileManager.RegisterDefaultTemplates();
        }

        /// <summary> opverriden Create a New XModel with the supplied FileStructure.FileStructure.Location structure.
        /// The model is not automatically initialized.
        /// User of FileStructure.FileStructure.Location should release or Dispose of object</summary>
        /// <param name="location">FileStructure.FileStructure.Location</param>
        protected internal XMeshModel(XFileResourceLocator.Location location)
            : base(location)
        {
        }



        /// <summary> Creates a new instance of XMeshModelConfigs based on model.</summary>
        /// <param name="model">XSpace.XMeshModel</param>
        /// <returns>MELMEREN.XSpace.XMeshModelConfigs</returns>
        public static XMeshModelConfigs CreateConfigs(XMeshModel model)
        {
            return new XMeshModelConfigs(model);
        }
        /// <summary> Creates a new instance of XMeshModelConfigs</summary>
        /// <returns>MELMEREN.XSpace.XMeshModelConfigs</returns>
        public static XMeshModelConfigs CreateConfigs()
        {
            return CreateConfigs(null);
        }

        /// <summary> Creates a new instance of XMeshModelConfigs for this
        /// model.</summary>
        /// <returns>MELMEREN.XSpace.XMeshModelConfigs</returns>
        protected override XModelConfigs CreateModelConfigs()
        {
            return CreateConfigs(this);
        }


        /// <summary> Gets mesh (XAnimationMesh or XMaterialMesh) of model. </summary>
        /// <value>Gets mesh (XAnimationMesh or XMaterialMesh) of model. </value> 
        public object Mesh
        {
            get
            {
                lock (SyncRoot)
                {
                    // A cached mesh whose underlying Direct3D object has been disposed, or has
                    // lost its COM pointer, is treated as not initialized and is rebuilt below.
                    if (mesh != null)
                    {
                        if (mesh is XMaterialMesh)
                        {
                            XMaterialMesh mm = (XMaterialMesh)mesh;
                            if (mm.Mesh == null || mm.Mesh.Disposed ||
                               mm.Mesh.UnmanagedComPointer == IntPtr.Zero)
                                meshInitialized = false;
                        }
                        else if (mesh is XAnimationMesh)
                        {
                            XAnimationMesh am = (XAnimationMesh)mesh;
                            // An animation mesh is rebuilt once its animation controller has gone
                            // away.
                            if (am.AnimationController == null || am.AnimationController.Disposed)
                                meshInitialized = false;
                        }
                    }

                    if (!meshInitialized)
                    {
                        try
                        {
                            // This choice rests on HasFrames, which can read and parse the X file
                            // the first time it is used.
                            if (IsAnimationMesh)
                            {
                                mesh = XSpace.CreateAnimationMesh(resource, ((XMeshModelConfigs)configs).CullMode);
                            }
                            else
                            {
                                mesh = XSpace.CreateMesh(resource, ((XMeshModelConfigs)configs).CullMode);
                            }
                        }
                        catch (DirectXException e)
                        {
                            Trace.WriteLine(string.Format(CultureInfo.CurrentUICulture,
                               "XMeshModel: unable to create mesh for model {0} - {1}",
                                Name, e.ToString()));
                            // If creation fails, the mesh stays null, but meshInitialized is still
                            // set below. Later reads then return null and do not retry on every
                            // access, unless the revalidation above clears the flag.
                            mesh = null;
                            ErrorReportingLogger.ReportNonfatalException(e);
                        }
                        // This is set even after a failure; InvalidateMesh is how a new attempt is
                        // forced.
                        meshInitialized = true;
                    }
                    return mesh;
                }
            } //get
        } //Mesh

        /// <summary>Invalidates Mesh. Causes internal mesh data and any DirectX resources (like
        /// VertexBuffer etc) to be recreated
        /// next time you access Mesh.</summary>
        public virtual void InvalidateMesh()
        {
            lock (SyncRoot)
            {
                meshInitialized = false;
                // The reference is dropped here, but nothing is disposed in this method.
                mesh = null;
            }
        }


        //Look for animation sets and frames among the top-level objects of the X file
        private void TestForHierarchy(XFile xf)
        {
            // Every top-level object is disposed as soon as its type has been checked. The scan
            // stops early once a frame is seen after an animation set has already been found.
            // The frame at index 0 is the root that a simple mesh is wrapped in; it counts as a
            // frame hierarchy only when the file has an animation set too.
            for (int i = xf.NumberChildren - 1; i >= 0; i--)
            {
                using (XFileData xfd = xf.GetChild(i))
                {
                    if (xfd.Type == XFileGuid.AnimationSet)
                    {
                        hasAnimation = true;
                    }
                    else if (xfd.Type == XFileGuid.Frame && (i > 0 || hasAnimation))
                    {
                        hasFrames = true;
                        if (hasAnimation)
                        {
                            break;
                        }
                    }
                }
            } //for
        } //TestForHierarchy

        //Test the x file
        private void InitializeHasX()
        {
            if (!isInitializedHasX)
            {
                // Both flags are reset before the file is read, so a failed read leaves them
                // false, meaning a simple mesh with no animation.
                hasFrames = hasAnimation = false;

                //only one thread at a time should be here.
                lock (XSpace.LoadLock)
                {
                    try
                    {
                        // A real file is opened by its path, so the X file can refer to other
                        // files in the same directory. Any other resource is read from its stream.
                        if (resource is XFileResourceLocation)
                        {
                            //if this is a file and not some other resource use the path of the X file
                            //because the X file could be referencing other files in its directory.
                            using (XFile xf = fileManager.FromFile(resource.FullName))
                            {
                                TestForHierarchy(xf);
                            }
                        }
                        else
                        {
                            using (Stream stm = resource.ResourceStream)
                            {
                                using (XFile xf = fileManager.FromStream(stm))
                                {
                                    TestForHierarchy(xf);
                                }
                            }
                        }
                    }
                    catch (XThreadAbortException)
                    {
                        // Thread abort and interrupt exceptions are rethrown so that stopping a
                        // thread is not mistaken for a bad file.
                        throw;
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        throw;
                    }
                    catch (System.Threading.ThreadInterruptedException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        // Any other error is logged and the model keeps its default flags.
                        ErrorReportingLogger.ReportNonfatalException(e);
                        // Just in case.
                        Trace.WriteLine(string.Format(CultureInfo.CurrentUICulture,
                            "XMeshModel.InitializeHasX: test failed {0}, {1}",
                            Name, resource.FullName));
                        //use defaults.
                    }
                }

                // This is set even after a failure, so a broken file is read only once per model.
                isInitializedHasX = true;
            }
        }

        /// <summary>Is this mesh an animation mesh.
        /// User should only look at possible Frames (more than one) when the model is a animation mesh</summary>
        /// <value>Determined by reading X file</value>
        public bool HasFrames
        {
            get
            {
                lock (SyncRoot)
                {
                    // The X file is read once per model, on the first access of either HasFrames
                    // or HasAnimation.
                    InitializeHasX();
                    return hasFrames;
                }
            }
        }

        /// <summary>Does this model have animations? </summary>
        /// <value>Determined by reading X file</value>
        public bool HasAnimation
        {
            get
            {
                lock (SyncRoot)
                {
                    InitializeHasX();
                    return hasAnimation;
                }
            }
        }

        /// <summary>Read Only animation mesh flag. </summary>
        /// <value><see langword="true"/><br>if <c>true</c> the 
        /// Model is an animation mesh which contains many frames and additionaly 
        /// may contain animations.</br><br></br><br>If <c>false</c> the Model 
        /// is a simple model and has no frames.</br></value>
        public bool IsAnimationMesh
        {
            get
            {
                lock (SyncRoot)
                {
                    // A model counts as an animation mesh whenever it has frames, whether or not
                    // it has any animation sets.
                    return HasFrames;
                } //sync root
            }
        }


        /// <summary>Creates sprite performs actual sprite creation if needed</summary>
        /// <param name="name">string</param>
        /// <returns>Sprite created for this XModel</returns>
        protected override XSprite CreateSpriteCore(string name)
        {
            // Reading Mesh can build the mesh, or reuse one built earlier by another caller.
            object myMesh = Mesh;//xmeshmodel may already have mesh created by preview or whatever.
            Trace.Assert(myMesh == null || myMesh is XAnimationMesh || myMesh is XMaterialMesh);
            XSprite sprite;            
            if (myMesh is XAnimationMesh)
            {                
                XAnimationMesh animMesh = (XAnimationMesh)myMesh;
                sprite = new XAnimationMeshSprite(animMesh);                
            }
            else
            {                
                sprite = new XMeshSprite((XMaterialMesh)myMesh);                
            }
            // A null name leaves the sprite with its default name.
            if (!(name == null))
                sprite.Name = name;            
            return sprite;
        }


        /// <summary>Returns true if this model passes filter criteria</summary>
        /// <param name="filter">XModelFilter criteria to match</param>
        /// <returns>true if the model is of a certain XModelFilter criteria, specifically:
        /// <list type="bullet">
        /// <item><description>XModelFilter.SimpleMesh</description></item>
        /// <item><description>XModelFilter.AnimationMesh</description></item>
        /// </list>
        /// base class is used in addition to tests</returns>
        public override bool IsKindOf(XModelFilter filter)
        {
            // A model matches SimpleMesh when it has no frames and AnimationMesh when it has
            // frames. If both flags are set, every mesh model matches.
            return base.IsKindOf(filter) ||
                ((filter & XModelFilter.SimpleMesh) != 0 && !HasFrames) ||
                ((filter & XModelFilter.AnimationMesh) != 0 && HasFrames);
        }
    }

}
