namespace MELMEREN.XSpace {
    /// <summary>
    /// Represents an MELMEREN Model.
    /// </summary>
    public abstract class XModel : MELMEREN.XUtility.IXFromResource {
        # region pool

        /// <summary>
        /// The default models prefix.
        /// </summary>
        public const string MELMERENModelsPrefix = "MELMEREN.";

        /// <summary>
        /// Names are compared case-insensitively with invariant culture, so "Box.sgpm" and
        /// "box.SGPM" count as the same key in aliases and the factory table.
        /// </summary>
        internal static readonly System.Collections.IComparer NameComparer =
            System.StringComparer.InvariantCultureIgnoreCase;

        internal static readonly System.Collections.IHashCodeProvider NameHash =
            System.Collections.CaseInsensitiveHashCodeProvider.DefaultInvariant;

        /// <summary>
        /// The alias table hashes and compares case-insensitively, so two keys that differ only in
        /// case find the same entry.
        /// </summary>
        internal static System.Collections.Hashtable aliases =
            new System.Collections.Hashtable(NameHash, NameComparer);

        internal static MELMEREN.XUtility.XObjectPool<string, XModel> pool =
            new MELMEREN.XUtility.XObjectPool<string, XModel>();

        /// <summary>
        /// Extension lookup is case-insensitive in both hashing and comparison, so ".X" and ".x"
        /// find the same factory.
        /// </summary>
        internal static System.Collections.Hashtable modelExtensionToFactory =
            new System.Collections.Hashtable(NameHash, NameComparer);

        internal static System.Collections.ArrayList modelFactories =
            new System.Collections.ArrayList();

        internal static string modelExtensionsRegex = null;

        internal XFileResourceLocator.Location location;

        /// <summary>
        /// Represents a factory for XModels.
        /// </summary>
        public interface IXModelFactory {
            /// <summary>
            /// Gets an array of supported model file name extensions for this factory (ex: { ".sgpm" }).
            /// </summary>
            string[] ModelFileNameExtensions { get; }
            /// <summary>
            /// Creates a model from a specified location.
            /// </summary>
            /// <param name="location">The location marking the model to load.</param>
            /// <returns>A new instance of the model, or null.</returns>
            XModel CreateModel(XFileResourceLocator.Location location);
        }

        /// <summary>
        /// Registers an XModel factory so that it can load models.
        /// </summary>
        /// <param name="factory">The factory to register.</param>
        protected static void RegisterFactory(IXModelFactory factory) {
            if (factory == null) {
                throw new System.ArgumentNullException("factory");
            }
            // Taking the lock keeps the factory list, the extension map and the cached regexes in
            // step with each other.
            lock (typeof(XModel)) {
                modelFactories.Add(factory);
                string[] exs = factory.ModelFileNameExtensions;
                for (int i = 0; i < exs.Length; i++) {
                    // Hashtable.Add throws on a duplicate key, so registering a second factory for
                    // an extension that is already claimed fails here, after the factory is
                    // already in the list.
                    modelExtensionToFactory.Add(exs[i], factory);
                }
                // Both cached patterns are built from the registered extensions, so they are reset
                // here and rebuilt on next use.
                modelExtensionsRegex = null;
                modelRegex = null;
            }
        }

        /// <summary>
        /// The built-in mesh and scene loaders are registered before any static member is used, so
        /// lookups by extension work from the first call.
        /// </summary>
        static XModel() {
            RegisterFactory(XMeshModel.ModelFactory);
            RegisterFactory(XSceneModel.ModelFactory);
        }

        /// <summary>
        /// Gets a Regular Expression Pattern that matches all supported model file extensions.
        /// </summary>
        public static string ModelsExtensionsRegex {
            get {
                lock (typeof(XModel)) {
                    if (modelExtensionsRegex == null) {
                        modelExtensionsRegex = GetFactoryModelsExtensionsRegex();
                    }
                    return modelExtensionsRegex;
                }
            }
        }

        /// <summary>
        /// The lookup key includes the leading dot ("a.b.sgpm" gives ".sgpm"). A name with no
        /// extension, or one nobody registered, gives null.
        /// </summary>
        private static IXModelFactory GetFactory([MELMEREN.XUtility.LiteralType("Model")] string modelName) {

            string ext = System.IO.Path.GetExtension(modelName);
            return (IXModelFactory)modelExtensionToFactory[ext];
        }

        /// <summary>
        /// Joins the non-empty args with '|', skipping null or empty entries. With isText each
        /// entry is escaped and grouped, so { ".x", ".sgpm" } gives "(?:\.x)|(?:\.sgpm)".
        /// </summary>
        private static string GetOrRegex(bool isText, params string[] args) {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool isFirst = true;
            for (int i = 0, n = args.Length; i < n; i++) {
                string val = args[i];
                if (val != null && val.Length > 0) {
                    if (!isFirst) {
                        sb.Append('|');
                    }
                    if (isText) {
                        sb.Append("(?:");
                    }
                    sb.Append(isText ? System.Text.RegularExpressions.Regex.Escape(val) : val);
                    if (isText) {
                        sb.Append(')');
                    }
                    isFirst = false;
                }
            }
            return sb.ToString();
        }

        private static string GetFactoryModelsExtensionsRegex() {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0, n = modelFactories.Count; i < n; i++) {
                IXModelFactory fac = (IXModelFactory)modelFactories[i];

                // A factory with no extensions adds nothing here, but the separator below is still
                // appended, which leaves an empty alternative in the pattern.
                sb.Append(GetOrRegex(true, fac.ModelFileNameExtensions));
                if (i < n - 1) {
                    sb.Append('|');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The pool is checked before the location, so a cached model is returned even if its file
        /// has since gone away.
        /// </summary>
        private static XModel __Get(XFileResourceLocator.Location location) {

            lock (typeof(XModel)) {
                XModel model;
                model = pool.GetObject(location.FileName);
                if (model != null) {
                    return model;
                }
                // A missing file or an unknown extension gives null and nothing is pooled, so a
                // later call tries again.
                if (!location.Exists) {
                    return null;
                }
                IXModelFactory fac = GetFactory(location.FileName);
                if (fac == null) {
                    return null;
                }
                // The factory may return null, and that null is still stored in the pool under the
                // file name.
                model = fac.CreateModel(location);
                pool.AddObject(location.FileName, model);
                return model;
            }
        }

        /// <summary>
        /// Gets (or finds and loads) an XModel.
        /// </summary>
        /// <param name="name">The name of the model.</param>
        /// <param name="allowEmpty">Specifies whether an empty model should be returned if no other model can be found.</param>
        /// <returns>The loaded (or from the pool) XModel; or an empty model if specified.</returns>
        /// <exception cref="XModelNotFoundException">If a matching model could not be found.</exception>
        public static XModel Get(string name, bool allowEmpty) {
            if (name == null) {
                throw new System.ArgumentNullException("name");
            }
            // The lock is re-entrant, so the nested calls to __Get that take the same lock do not
            // block.
            lock (typeof(XModel)) {

                // aliases
                string alias = (string)aliases[name];
                if (alias != null) {
                    name = alias;
                }

                // if found, then return it
                XModel model = __GetModelWithoutProbing(name);
                if (model == null) {
                    // When the plain name fails, it is probed as-is and then with the default
                    // prefix, in each known extension order. The first hit wins, so ".sgpm"
                    // shadows ".x" and ".sgpg" of the same name.
                    string[] modelNames = {
                        name + ".sgpm",
                        name + ".x",
                        name + ".sgpg",
                        MELMERENModelsPrefix + name + ".sgpm",
                        MELMERENModelsPrefix + name + ".x",
                        MELMERENModelsPrefix + name + ".sgpg",
                    };
                    foreach (string modelName in modelNames) {
                        model = __GetModelWithoutProbing(modelName);
                        if (model != null) {
                            break;
                        }
                    }
                }

                if (model == null) {
                    // The placeholder is pooled under its file name, so repeated calls for the
                    // same missing name return one shared XEmptyModel. Because it is pooled under
                    // that name, a real file added later may not replace it until the pool is
                    // cleared.
                    if (allowEmpty) {
                        XFileResourceLocator.Location loc = new XFileResourceLocator.Location(".", name);
                        if (pool[loc.FileName] != null) {
                            model = pool[loc.FileName];
                        }
                        else {
                            model = new XEmptyModel(loc);
                            pool.AddObject(loc.FileName, model);
                        }
                    }
                    else {
                        throw new XModelNotFoundException(name);
                    }
                }

                return model;
            }
        }

        private static XModel __GetModelWithoutProbing(string name) {
            // if found, then return it
            XFileResourceLocator.Location loc = XFileResourceLocator.FindFileLocation(name);
            if (loc.IsEmpty) {
                return null;
            }
            return __Get(loc);
        }

        /// <summary>
        /// Gets (or finds and loads) an XModel.
        /// </summary>
        /// <param name="name">The name of the model.</param>
        /// <returns>The loaded (or from the pool) XModel; or an empty model if specified.</returns>
        /// <exception cref="XModelNotFoundException">If a matching model could not be found.</exception>
        public static XModel Get(string name)
        {
            return Get(name, false);
        }

        /// <summary>
        /// Sorting has two parts. Names with exactly three dot-separated parts that appear in the
        /// fixed list come first, in list order. After that, names are compared part by part,
        /// numerically where both parts parse as integers.
        /// </summary>
        class ModelNameComparer : System.Collections.IComparer {
            private readonly string[] cubeNames = new string[] {
                "MELMEREN.9.sgpm",
                "MELMEREN.15.sgpm",
                "MELMEREN.10.sgpm",
                "MELMEREN.11.sgpm",
                "MELMEREN.17.sgpm",
                "MELMEREN.20.sgpm",
                "MELMEREN.13.sgpm",
                "MELMEREN.14.sgpm",
                "MELMEREN.12.sgpm",
                "MELMEREN.16.sgpm",
                "MELMEREN.8.sgpm",
                "MELMEREN.21.sgpm",
                "MELMEREN.19.sgpm",
                "MELMEREN.18.sgpm",
                "MELMEREN.23.sgpm",
                "MELMEREN.22.sgpm",
            };
            public int Compare(object x, object y) {

                if (x == null || y == null) {
                    return x == null ? (y == null ? 0 : 1) : -1;
                }
                XModel a = (XModel)x;
                XModel b = (XModel)y;

                // Three parts means "prefix.number.ext". A listed name sorts before an unlisted
                // one, and two listed names follow the array order.
                if (a.splitNames.Length == 3 && b.splitNames.Length == 3) {
                    int ia = System.Array.IndexOf<string>(cubeNames, a.Name);
                    int ib = System.Array.IndexOf<string>(cubeNames, b.Name);
                    if (ia != -1 || ib != -1) {
                        if (ia == -1) {
                            return 1;
                        }
                        if (ib == -1) {
                            return -1;
                        }
                        return ia - ib;
                    }
                }

                int n = System.Math.Min(a.splitNames.Length, b.splitNames.Length);
                for (int i = 0; i < n; i++) {
                    // A pair of parts only decides the order when the parts differ and both parse
                    // as integers. Differing non-numeric parts are skipped, so "a.x.1" and "b.x.1"
                    // tie.
                    if (string.Compare(a.splitNames[i], b.splitNames[i], false, 
                        System.Globalization.CultureInfo.InvariantCulture) != 0 &&
                        double.TryParse(a.splitNames[i], 
                        System.Globalization.NumberStyles.Integer, 
                        System.Globalization.CultureInfo.InvariantCulture, out var va) &&
                        double.TryParse(b.splitNames[i],
                        System.Globalization.NumberStyles.Integer,
                        System.Globalization.CultureInfo.InvariantCulture, out var vb)) {

                        if (va != vb) {
                            // The difference is cast to int, so "10" against "3" gives 7. Only the
                            // sign matters to the sort.
                            return (int)(va - vb);
                        }
                        // Reached when the numbers are equal but the text differs, such as "01"
                        // and "1". An ordinal-like invariant compare breaks the tie.
                        return string.Compare(a.splitNames[i], b.splitNames[i], false, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                // When all shared parts tie but the lengths differ, the shorter name sorts first.
                if (a.splitNames.Length != b.splitNames.Length) {
                    if (b.splitNames.Length == n) {
                        return 1;
                    }
                    else {
                        return -1;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets an array of models with matching names.
        /// </summary>
        /// <param name="regexPattern">Specifies an optional regular expression pattern to match the model names against.</param>
        /// <returns>An array of XModel representing the models.</returns>
        public static XModel[] GetModels(string regexPattern, string extRegex) {

            System.Text.RegularExpressions.Regex regex;

            bool fstats = true;
            if (extRegex == null || extRegex.Length == 0) {
                extRegex = ModelsExtensionsRegex;
            }
            else {
                fstats = false;
            }
            if (regexPattern == null || regexPattern.Length == 0) {
                regexPattern = ".*";
            }
            else {
                fstats = false;
            }
            // The extension alternation is grouped so that the '|' inside it does not split the
            // whole name pattern.
            extRegex = "(?:" + extRegex + ")";

            if (fstats) {
                // The cached regex is built from the current extensions and cleared by
                // RegisterFactory, so a new factory is included on the next call.
                if (modelRegex == null) {
                    modelRegex = new System.Text.RegularExpressions.Regex(
                            @"(?<__model_name__>(?:" + regexPattern + extRegex + "))$",
                            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                regex = modelRegex;
            }
            else {
                regex = new System.Text.RegularExpressions.Regex(
                    @"(?<__model_name__>(?:" + regexPattern + extRegex + "))$",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            int nFoundItems = int.MaxValue;
            string[][] names = XFileResourceLocator.FindFiles(regex, nFoundItems, "__model_name__");
            XModel[] models = new XModel[names.Length];
            for (int i = 0, n = names.Length; i < n; i++) {
                // Each result is a pair of folder and file name. Entries the factories cannot load
                // come back null and stay in the array.
                models[i] = __Get(new XFileResourceLocator.Location(names[i][0], names[i][1]));
            }
            // Sort the array of found models by name
            System.Array.Sort(models, new ModelNameComparer());

            return models;
        }

        /// <summary>
        /// Gets an array of models with matching names.
        /// </summary>
        /// <param name="regexPattern">Specifies an optional regular expression pattern to match the model names against.</param>
        /// <returns>An array of XModel representing the models.</returns>
        public static XModel[] GetModels(string regexPattern) {
            return GetModels(regexPattern, null);
        }

        internal static System.Text.RegularExpressions.Regex modelRegex;

        /// <summary>
        /// Gets an array of models with matching names.
        /// </summary>
        /// <param name="regexPattern">Specifies an optional regular expression pattern to match the model names against.</param>
        /// <param name="filter">Specifies what kind of models will be returned.</param>
        /// <returns>An array of XModel representing the models.</returns>
        public static XModel[] GetModels(string regexPattern, XModelFilter filter) {
            if (filter == XModelFilter.None) {
                return GetModels(regexPattern, null);
            }
            string extsReg = string.Empty;
            bool cleanSimpleMeshFilter = false;
            // Mesh is checked as a set of bits. Asking for only one of its sub-kinds (simple or
            // animated) turns on post-filtering after loading.
            if ((filter & XModelFilter.Mesh) != 0) {
                string meshesExtsReg = GetOrRegex(true, XMeshModel.ModelFactory.ModelFileNameExtensions);
                // Extensions are joined raw here because the mesh part is already escaped and
                // grouped.
                extsReg = GetOrRegex(false, extsReg, meshesExtsReg);
                cleanSimpleMeshFilter = !((filter & XModelFilter.Mesh) == XModelFilter.Mesh);
            }
            if ((filter & XModelFilter.Scene) != 0) {
                string scenesExtsReg = GetOrRegex(true, XSceneModel.ModelFactory.ModelFileNameExtensions);
                extsReg = GetOrRegex(false, extsReg, scenesExtsReg);
            }
            XModel[] models = GetModels(regexPattern, extsReg);
            if (cleanSimpleMeshFilter) {
                var list = new System.Collections.Generic.List<XModel>(models.Length);
                for (int i = 0, n = models.Length; i < n; i++) {
                    // Only XMeshModel entries are filtered here. Other entries, such as scene
                    // models brought in by the scene flag, are kept as they are.
                    XMeshModel model = models[i] as XMeshModel;
                    if (model == null) {
                        list.Add(models[i]);
                        continue;
                    }
                    // Models with frames count as animation meshes, and the rest count as simple
                    // meshes.
                    if (model.HasFrames) {
                        if ((filter & XModelFilter.AnimationMesh) == 0) {
                            continue;
                        }
                    }
                    else {
                        if ((filter & XModelFilter.SimpleMesh) == 0) {
                            continue;
                        }
                    }
                    list.Add(model);
                }
                models = list.ToArray();
            }
            return models;
        }

        /// <summary>
        /// Gets an array of models with matching names.
        /// </summary>
        /// <param name="filter">Specifies what kind of models will be returned.</param>
        /// <returns>An array of XModel representing the models.</returns>
        public static XModel[] GetModels(XModelFilter filter) {
            return GetModels(null, filter);
        }

        /// <summary>
        /// Gets an array of models with matching names.
        /// </summary>
        /// <returns>An array of XModel representing the models.</returns>
        public static XModel[] GetModels() {
            return GetModels(null);
        }

        /// <summary>
        /// Removes all the models in the pool and raises PoolCleared if add.
        /// </summary>
        public static void ClearPool() {
            lock (typeof(XModel)) {
                // The own pool is cleared first, then the shared pools, and only then are
                // subscribers told. By then every cached model has been dropped.
                pool.Clear();
                XSpace.ClearPools();
                if (poolClearedEvent != null) {
                    poolClearedEvent.Invoke(typeof(XModel), System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets an array of model location folders to search in.
        /// </summary>
        /// <returns>An array of folders.</returns>
        public static string[] GetFolders() {
            return XFileResourceLocator.GetFindFolders();
        }

        /// <summary>
        /// Gets a Boolean indicating whether is this a filter of given type
        /// </summary>
        /// <param name="filter">The filter to check</param>
        /// <returns>true if IsKindOf, else false</returns>
        public virtual bool IsKindOf(XModelFilter filter) {
            // The base class matches only the catch-all filters. Subclasses override this to claim
            // their own kinds.
            if (filter == XModelFilter.None || filter == XModelFilter.All) {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the XModel class.
        /// </summary>
        /// <param name="location">The model location.</param>
        protected XModel(XFileResourceLocator.Location location) {
            this.location = location;
            // The order matters here. Name depends on location, splitNames depends on Name, and
            // the configs may use any of them, so location must be set first.
            this.resource = location.GetResourceLocation();
            // For example "MELMEREN.12.sgpm" splits into { "MELMEREN", "12", "sgpm" }, which the
            // comparer and CategoryName rely on.
            this.splitNames = Name.Split('.');
            // This calls an abstract method from the constructor, so a subclass override runs
            // before the subclass's own constructor body and field setup.
            this.configs = CreateModelConfigs();
        }

        internal System.Drawing.Image preview;
        internal MELMEREN.XUtility.IXResourceLocation resource;
        internal XModelConfigs configs;
        /// <summary>
        /// Generates an XSprite for this model.
        /// </summary>
        /// <returns>An XSprite representing the model.</returns>
        public XSprite CreateSprite() {
            return CreateSprite(null);
        }
        /// <summary>
        /// Generates an XSprite for this model.
        /// </summary>
        /// <param name="name">If specified, the name to use for the internal model sprite.</param>
        /// <returns>An XSprite representing the model.</returns>
        public XSprite CreateSprite(string name) {
            XSprite s = CreateSpriteCore(name);
            if (s != null) {
                if (name == null) {
                    // Only auto-named sprites get this form, for example "<box.sgpm 42>". The Id
                    // keeps names apart when one model makes many sprites.
                    s.Name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0} {1}>", this.Name, s.Id);
                }
                // The back-reference lets GetSpriteModel find the source model from the sprite
                // alone.
                s.Attributes[typeof(XModel)] = this; // assign attribute
            }
            return s;
        }

        /// <summary>
        /// Gets a Boolean indicating whether the specified sprite was generated using an XModel.
        /// </summary>
        /// <param name="sprite">An XSprite instance to check on.</param>
        /// <returns>True if it was generated by a model, otherwise false.</returns>
        public static bool IsSpriteFromModel(XSprite sprite) {
            if (sprite == null) {
                throw new System.ArgumentNullException("sprite");
            }
            return GetSpriteModel(sprite) != null;
        }

        /// <summary>
        /// Gets the XModel that was used to create the specified sprite hierarchy.
        /// </summary>
        /// <param name="sprite">An XSprite instance that is part of the model sprite hierarchy.</param>
        /// <returns>The value of the sprite's XSprite.AttributesCollection[typeof(XModel)]. If not found, it returns null.</returns>
        public static XModel GetSpriteModel(XSprite sprite) {
            if (sprite == null) {
                throw new System.ArgumentNullException("sprite");
            }
            return (XModel)sprite.Attributes[typeof(XModel)];
        }

        /// <summary>
        /// Gets a Boolean indicating whether the specified sprite was generated using the specified model name.
        /// </summary>
        /// <param name="sprite">The sprite instance.</param>
        /// <param name="modelName">The model name to check for.</param>
        /// <returns>A Boolean indicating whether the specified sprite was generated using the specified model name.</returns>
        public static bool IsSpriteFromModel(XSprite sprite, [MELMEREN.XUtility.LiteralType("Model")] string modelName) {
            if (sprite == null) {
                throw new System.ArgumentNullException("sprite");
            }
            XModel model = GetSpriteModel(sprite);
            return model != null && model.Name == modelName;
        }
        /// <summary>
        /// Gets a Boolean indicating whether the specified sprite was generated using the specified model.
        /// </summary>
        /// <param name="sprite">The sprite instance.</param>
        /// <param name="model">The model to check for.</param>
        /// <returns>A Boolean indicating whether the specified sprite was generated using the specified model.</returns>
        public static bool IsSpriteFromModel(XSprite sprite, XModel model) {
            if (sprite == null) {
                throw new System.ArgumentNullException("sprite");
            }
            XModel model2 = GetSpriteModel(sprite);
            // A null model returns true for any sprite that has no model attribute.
            return model2 == model;
        }
        /// <summary>
        /// Gets a Boolean indicating whether the specified sprite or its children was using the specified model name.
        /// </summary>
        /// <param name="sprite">The sprite instance.</param>
        /// <param name="modelName">The model name to check for.</param>
        /// <returns>A Boolean indicating whether the specified sprite or its children was using the specified model name.</returns>
        public static bool SpriteContainsModel(XSprite sprite, [MELMEREN.XUtility.LiteralType("Model")] string modelName) {
            if (sprite == null) {
                throw new System.ArgumentNullException("sprite");
            }
            // The sprite lock is taken before the child collection lock at every level. Keep this
            // order to avoid deadlocking with other code that locks the same pair.
            lock (sprite.SyncRoot) {
                XModel model = GetSpriteModel(sprite);
                if (model != null && model.Name == modelName) {
                    return true;
                }
                lock (sprite.Sprites) {
                    for (int i = 0, n = sprite.Sprites.NoLock_Count; i < n; i++) {
                        if (SpriteContainsModel(sprite.Sprites.NoLock_GetAt(i), modelName)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Gets a Boolean indicating whether the specified sprite or its children was using the specified model.
        /// </summary>
        /// <param name="sprite">The sprite instance.</param>
        /// <param name="model">The model to check for.</param>
        /// <returns>A Boolean indicating whether the specified sprite or its children was using the specified model.</returns>
        public static bool SpriteContainsModel(XSprite sprite, XModel model) {
            if (sprite == null) {
                throw new System.ArgumentNullException("sprite");
            }
            lock (sprite.SyncRoot) {
                XModel model2 = GetSpriteModel(sprite);
                if (model2 == model) {
                    return true;
                }
                lock (sprite.Sprites) {
                    for (int i = 0, n = sprite.Sprites.NoLock_Count; i < n; i++) {
                        if (SpriteContainsModel(sprite.Sprites.NoLock_GetAt(i), model)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the name of this model.
        /// </summary>
        public string Name {
            get { return location.FileName; }
        }

        /// <summary>
        /// Gets the category name (without the unique identifier).
        /// </summary>
        public string CategoryName {
            get {
                if (splitNames == null || splitNames.Length == 0) {
                    return string.Empty;
                }
                string name = string.Empty;
                // The last two parts (the identifier and the extension) are dropped. "a.b.7.sgpm"
                // gives "a.b", and a name with two parts or fewer gives an empty string.
                for (int i = 0; i < splitNames.Length - 2; i++) {
                    if (i != 0) {
                        name += ".";
                    }
                    name += splitNames[i];
                }
                return name;
            }
        }

        /// <summary>
        /// Gets a boolean that indicates whether two models belong in the same category.
        /// </summary>
        /// <param name="modelA">Model A.</param>
        /// <param name="modelB">Model B.</param>
        /// <returns>True if models are in the same category, else false.</returns>
        public static bool IsSameCategory(XModel modelA, XModel modelB) {
            if (modelA == null) {
                throw new System.ArgumentNullException("modelA");
            }
            if (modelB == null) {
                throw new System.ArgumentNullException("modelB");
            }
            if (modelA.splitNames == null || modelB.splitNames == null) {
                return false;
            }
            // Models are the same category only when they have the same number of parts and the
            // same parts except the last two, compared with case-sensitive ==.
            if (modelA.splitNames.Length != modelB.splitNames.Length) {
                return false;
            }
            for (int i = 0; i < modelA.splitNames.Length - 2; i++) {
                if (modelA.splitNames[i] != modelB.splitNames[i]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the root object that owns the object and is shared by weak references to the object.
        /// </summary>
        public object SyncRoot {
            get { return this; }
        }

        object previewImageSync = new object();

        /// <summary>
        /// Invalidates the preview image {@see PreviewImage}.
        /// This will force the next call to {@see PreviewImage} to re-aquire it from the resourcre.
        /// </summary>
        public virtual void InvalidatePreviewImage() {
            lock (previewImageSync) {
                this.preview = null;
                if (previewImageChangedEvent != null) {
                    // The event is raised while the preview lock is held, so handlers that read
                    // PreviewImage on another thread wait until they return.
                    previewImageChangedEvent(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Invalidates the preview image {@see PreviewImage} and XModelConfigs {@see ModelConfigs}.
        /// </summary>
        public virtual void Invalidate() {
            // The configs are reset under the model lock, but the preview is reset under its own
            // lock, so the two resets are not atomic together.
            lock (SyncRoot) {
                configs.Invalidate();
            }
            InvalidatePreviewImage();
        }

        /// <summary>
        /// Occurs when the preview image gets set to null.
        /// </summary>
        public event System.EventHandler PreviewImageChanged {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { previewImageChangedEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { previewImageChangedEvent -= value; }
        }

        System.EventHandler previewImageChangedEvent;

        /// <summary>
        /// Occurs when the model pool gets cleared and its contents is forcefully destroyed.
        /// </summary>
        public static event System.EventHandler PoolCleared {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { poolClearedEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { poolClearedEvent -= value; }
        }

        static System.EventHandler poolClearedEvent;

        /// <summary>
        /// Gets the image preview picture of this model.
        /// This is a cached property.
        /// </summary>
        public System.Drawing.Image PreviewImage {
            get {
                lock (previewImageSync) {
                    // A missing file or a failed load leaves preview null, so every read tries
                    // again instead of caching the miss.
                    if (preview == null) {
                        var path = GetModelFileLocation(".preview.png");
                        if (path == null) {
                            this.preview = null;
                            return null;
                        }
                        try {
                            if (path.Exists) {
                                // Image.FromFile keeps the file open until the image is disposed,
                                // so the preview file stays locked while it is cached.
                                preview = System.Drawing.Image.FromFile(path.FullName);
                            }
                        }
                        catch (System.Exception ex) {
                            MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                            preview = null;
                            System.Diagnostics.Trace.WriteLine(string.Format(
                                System.Globalization.CultureInfo.CurrentUICulture,
                                "XModel.PreviewImage: failed - {0}", ex.ToString()
                                ));
                        }
                    }
                    return preview;
                }
            }
        }

        /// <summary>
        /// Releases the memory used by this preview image.
        /// </summary>
        public void DisposePreviewImage() {
            lock (previewImageSync) {
                if (IsPreviewImageLoaded) {
                    // The image is disposed before the reference is dropped. Anyone still holding
                    // the old image from PreviewImage now has a disposed object.
                    this.preview.Dispose();
                    this.preview = null;
                }
            }
        }

        /// <summary>
        /// Gets a Boolean indicating whether the preview image was loaded in memory.
        /// </summary>
        public bool IsPreviewImageLoaded {
            get {
                lock (previewImageSync) {
                    return this.preview != null;
                }
            }
        }

        /// <summary>
        /// Creates a new XSprite instance using this model.
        /// </summary>
        /// <param name="name">The name of the sprite. If null, autogenerate a name.</param>
        /// <returns>A newly created XSprite instance.</returns>
        protected abstract XSprite CreateSpriteCore(string name);

        /// <summary>
        /// Gets the resource location instance this model is from.
        /// </summary>
        public MELMEREN.XUtility.IXResourceLocation Resource {
            get { return resource; }
        }

        /// <summary>
        /// Gets a location for a specified model file (e.g model atlas, preview).
        /// </summary>
        /// <param name="extension">The extension of the file to check for.</param>
        /// <returns>The location of the specified model file, next to the model resource.</returns>
        protected internal virtual MELMEREN.XUtility.IXResourceLocation GetModelFileLocation(string extension) {
            // Sibling files take the resource name plus a suffix, so "box.sgpm" gives
            // "box.sgpm.preview.png".
            return resource.GetSiblingResourceLocation(resource.Name + extension);
        }
        /// <summary>
        /// Gets the model configurations for this model.
        /// </summary>
        public XModelConfigs Configs {
            get { return configs; }
        }

        /// <summary>
        /// Creates a new XModelConfigs instance for this model.
        /// </summary>
        /// <returns>A new XModelConfigs instance for this model.</returns>
        protected abstract XModelConfigs CreateModelConfigs();
        internal string[] splitNames;

        /// <summary>
        /// Gets a boolean indicating whether this model is writable (ex: model is part of the game and is ReadOnly).
        /// </summary>
        public bool IsReadOnly {
            // The checks run in order: an empty or missing location is read-only before any file
            // access. Files in the game's own models folder are read-only whatever their
            // attributes say.
            get { return location.IsEmpty || !location.Exists || (System.IO.File.GetAttributes(location.FullFileName) & System.IO.FileAttributes.ReadOnly) != 0 || string.Compare(location.Folder, XFileResourceLocator.MELMERENModelsFolder, true, System.Globalization.CultureInfo.InvariantCulture) == 0; }
        }
    }

    /// <summary>
    /// Represents an Empty XModel with no data.
    /// Useful for tools and the editor or otherwise fallbacks.
    /// </summary>
    public class XEmptyModel : XModel {
        protected internal XEmptyModel(XFileResourceLocator.Location location) : base(location) { }

        static XMaterialMesh emptyBox;
        protected static XMaterialMesh EmptyBox {
            get {
                lock (typeof(XEmptyModel)) {
                    if (emptyBox == null) {
                        XMaterial mtl = new XMaterial("<XEmptyModel Box Material>");
                        // One red box, 2 units on each side, is shared by every placeholder model.
                        // It is built lazily under the type lock.
                        mtl.AmbientColor = mtl.DiffuseColor = System.Drawing.Color.Red;
                        mtl.Blending = XBlending.TransparentColor;
                        emptyBox = new XBoxMesh(2, 2, 2, mtl);
                    }
                    return emptyBox;
                }
            }
        }

        protected override XSprite CreateSpriteCore(string name) {
            XMeshSprite s = new XMeshSprite(EmptyBox);
            if (name != null) {
                s.Name = name;
            }
            return s;
        }

        protected override XModelConfigs CreateModelConfigs() {
            return new XModelConfigs(this);
        }
    }
}
