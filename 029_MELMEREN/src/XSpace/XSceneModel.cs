using System;
using System.Collections;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using MELMEREN.XUtility;


namespace MELMEREN.XSpace
{
    /// <summary> XScene's can be loaded from XModel's. _SceneModel loads XSpace.XScene's</summary>
    /// <seealso cref="MELMEREN.XSpace.XSceneModel.Scene"/>
    public class XSceneModel : XModel
    {
        /// <summary> Returns string ".sgpg" </summary>
        public const string FileNameExtension = ".sgpg";
        internal XScene scene;

        private static XModel.IXModelFactory modelFactory = null;
        /// <summary> Gets a IXModelFactory factory for creating New XModelMesh.</summary>
        /// <value> IXModelFactory factory for creating New XModelMesh. </value>
        public static IXModelFactory ModelFactory
        {
            get
            {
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
            private static readonly string[] exts = new string[] { ".sgpg" };
            public string[] ModelFileNameExtensions
            {
                get { return exts; }
            }
            public XModel CreateModel(XFileResourceLocator.Location location)
            {
                return new XSceneModel(location);
            }
        }




        /// <summary>XSceneModel Constructor</summary>
        /// <param name="location">FileStructure.FileStructure.Location</param> 
        /// <seealso cref="XSceneModel.Scene"/>
        protected internal XSceneModel(XFileResourceLocator.Location location)
            : base(location)
        {
        }


        /// <summary>Creates XModelConfigs for use in this model.</summary>
        /// <param name="model">this model</param>
        /// <returns>XModelConfigs</returns>
        public static XModelConfigs CreateConfigs(XSceneModel model)
        {
            return new XModelConfigs(model);
        }

        /// <summary>Creates XModelConfigs for use in this model.</summary>
        /// <returns>XModelConfigs</returns>
        public static XModelConfigs CreateConfigs()
        {
            return CreateConfigs(null);
        }


        /// <summary>Same as CreateConfigs() but returns ModelConfigs rather than a
        /// strongly typed ModelConfigs</summary>
        /// <returns>XModelConfigs</returns>
        /// <seealso cref="XSceneModel.CreateConfigs()"/>
        protected override XModelConfigs CreateModelConfigs()
        {
            return CreateConfigs(this);
        }


        /// <summary>
        /// Each thread has its own stack of scene models currently loading, so that a scene which
        /// loads itself, directly or through other scenes, can be detected.
        /// </summary>
        internal static Hashtable threadToLoadStack = new Hashtable();

        /// <summary> Gets the scene associated with this model</summary>
        /// <value>XScene associated with this model</value>
        /// <seealso cref="XSceneModel.XSceneModel(MELMEREN.XSpace.XFileResourceLocator.Location)"/>
        public XScene Scene
        {
            get
            {
                lock (SyncRoot)
                {
                    // Once loaded, the scene is cached until InvalidateScene clears it.
                    if (scene == null)
                    {
                        Stack myLoadStack;

                        // The shared table is locked only while looking up or creating this
                        // thread's stack. The stack itself is used only by its own thread.
                        lock (threadToLoadStack.SyncRoot)
                        {
                            myLoadStack = (Stack)threadToLoadStack[Thread.CurrentThread];
                            if (myLoadStack == null)
                            {
                                myLoadStack = new Stack(3);
                                threadToLoadStack[Thread.CurrentThread] = myLoadStack;
                            }
                        }

                        // Finding this model already on the stack means the scene file refers back
                        // to itself. The exception stops endless recursion instead of loading
                        // again.
                        if (myLoadStack.Contains(this))
                        {
                            throw new System.InvalidOperationException(
                                string.Format(CultureInfo.CurrentUICulture,
                                RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture,
                                "XSceneModel.SelfReference"), Name));
                        }
                        else
                        {
                            // The model is pushed before loading and popped in finally, so the
                            // stack stays balanced even if loading throws.
                            myLoadStack.Push(this);
                            try
                            {                                
                                // The scene is loaded with no extension readers. If loading
                                // throws, scene stays null and the next read tries again.
                                scene = XScene.FromFile(location.FullFileName, new IXSceneExtensionReader[0]);                                
                            }
                            finally
                            {
                                myLoadStack.Pop();
                            }
                        }
                    }
                    return scene;
                }
            }
        } //Scene

        /// <summary>Invalidates the scene associated with this model causing
        /// the scene to be recreated next time it is requested</summary>
        public virtual void InvalidateScene()
        {
            lock (SyncRoot)
            {
                scene = null;
            }
        }

        /// <summary>In addition to invalidating other properties of this model this method calls the 
        /// base class method and then InvlidatesScene</summary>
        /// <seealso cref="XSceneModel.Scene"/> for exactly what is invalidated.
        public override void Invalidate()
        {
            // Both base and scene invalidation run under one lock, so no reader sees a partly
            // invalidated model.
            lock (SyncRoot)
            {
                base.Invalidate();
                InvalidateScene();
            }
        }


        /// <summary>Create a sprite using the parameters specified in configs.
        /// The sprite is linked to this model.</summary>
        /// <param name="name">string</param>
        /// <returns></returns>
        protected override XSprite CreateSpriteCore(string name)
        {
            // Every sprite is a clone of the cached scene's root, so sprites from one model share
            // the loaded scene as their source and do not change it.
            XSprite sprite = Scene.RootSprite.Clone();
            // Cloned scene sprites always use view frustum culling, whatever the root sprite was
            // set to.
            sprite.CullingTechnique = XCullingTechniques.ViewFrustumCulling;
            if (!(name == null))
                sprite.Name = name;
            return sprite;
        }


        /// <summary>Returns true if this model passes filter criteria</summary>
        /// <param name="filter">XModelFilter criteria to match</param>
        /// <returns>true if the model is of a certain XModelFilter criteria, specifically:
        /// <list type="bullet">
        /// <item><description>XModelFilter.Scene</description></item>
        /// </list>
        /// base class is used in addition to tests</returns>
        public override bool IsKindOf(XModelFilter filter)
        {
            // Every scene model passes a filter that includes the Scene flag.
            return base.IsKindOf(filter) || (filter & XModelFilter.Scene) != 0;
        }

    } //XSceneModel


}//ns
