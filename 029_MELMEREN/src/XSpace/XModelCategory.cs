using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

using MELMEREN.XUtility;
namespace MELMEREN.XSpace
{
    /// <summary> XModelCategory represents a simple tree structure holding categories
    /// each XModelCategory can have child categories attached to it.</summary>
    public class XModelCategory
    {
        /// <summary>Character seperating categories. A single model is not 
        /// a category but instead a category containing the model 
        /// </summary>
        public const char CategorySeparatorChar = '.';

        internal List<XModelCategory> categories;
        internal List<XModel> models;
        internal string name;
        internal string fullName;

        /// <summary> Gets all the categories(XModelCategory) + models based on the
        /// registered locations. </summary>
        /// <returns> tree structure of XModelCategory and XModel. </returns>
        public static XModelCategory GetCategories()
        {
            return GetCategories(null, XModelFilter.Default);
        }

        /// <summary>Gets all the categories(XModelCategory) + models based on the
        /// registered locations and XModelFilter. </summary>
        /// <param name="filter">XModelFilter filter.</param>
        /// <returns>tree structure of XModelCategory and XModel.  </returns>
        public static XModelCategory GetCategories(XModelFilter filter)
        {
            return GetCategories(null, filter);
        }

        /// <summary>Gets all the categories(XModelCategory) + models based on the
        /// registered locations and XModelFilter.</summary>
        /// <param name="filter">XModelFilter filter.</param>
        /// <param name="regexPattern">a regex pattern to match against models names. Match
        /// occurs on name.ToString()</param> 
        /// <returns>tree structure of XModelCategory and XModel.</returns>
        public static XModelCategory GetCategories(string regexPattern, XModelFilter filter)
        {
            // This table lives only for a single call, so every call builds a new, independent
            // tree.
            Hashtable treeHash = new Hashtable();

            XModel[] models = XModel.GetModels(regexPattern, filter);

            // The root has an empty name and an empty full name. Models whose names split into two
            // parts or fewer are stored directly on it.
            XModelCategory root = new XModelCategory(string.Empty, string.Empty);

            foreach (XModel m in models)
            {
                AddCategoryFromXModel(treeHash, root, m);
            }
            return root;
        }

        /// <summary>Retrieves all models assigned to this category.</summary>
        /// <returns>an array of models is returned of XModel. </returns>
        public XModel[] Models
        {
            get
            {
                if (models == null)
                {
                    // A new empty array is returned rather than null, so callers can iterate
                    // without a check. The same applies to FilterModels and SubCategories.
                    return new XModel[0];
                }
                // ToArray returns a copy, so changes made by the caller do not affect this
                // category's list.
                return models.ToArray();
            }
        }

        /// <summary>Retrieves all models assigned to this category with the supplied
        /// filter.</summary>
        /// <param name="filter">XModelFilter criteria.</param>
        /// <returns>an array of models is returned of XModel retrieved with supplied
        /// filter.</returns>
        public XModel[] FilterModels(XModelFilter filter)
        {
            List<XModel> filteredModels = new List<XModel>();
            if (models == null)
            {
                return new XModel[0];
            }

            foreach (XModel m in models)
            {
                // Each model applies its own IsKindOf test; for mesh models this can read the X
                // file.
                if (m.IsKindOf(filter))
                {
                    filteredModels.Add(m);
                }
            }
            return filteredModels.ToArray();
        }

        /// <summary> Adds the supplied model to this model.</summary> 
        /// <param name="model">XSpace.XModel to be added, cannot be null.</param>
        protected void AddXModel(XModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            // The list is created lazily, so a category with no models keeps models as null.
            if (models == null)
            {
                models = new List<XModel>();
            }
            models.Add(model);
        }

        /// <summary>Make the supplied XModel category a sub category of this model.</summary>
        /// <param name="category">Category to make a sub category, cannot be null.</param>
        protected void AddCategory(XModelCategory category)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // The list is created lazily, so a leaf category keeps categories as null.
            if (categories == null)
            {
                categories = new List<XModelCategory>();
            }
            categories.Add(category);
        }

        private static void AddCategoryFromXModel(Hashtable treeHash, XModelCategory rootCategory, XModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (treeHash == null)
            {
                throw new ArgumentNullException("treeHash");
            }
            if (rootCategory == null)
            {
                throw new ArgumentNullException("rootCategory");
            }
            // splitNames comes straight from the model and is assumed to be non-null.
            string[] nameSplits = model.splitNames;

            StringBuilder currentName = new StringBuilder();

            XModelCategory currentCategory = rootCategory;
            XModelCategory oldCategory = null;

            // Only the leading splits become categories; the last two never do. For splits { "a",
            // "b", "c", "d" } the loop runs for i = 0 and 1, creating or reusing "a" and "a.b",
            // and the model lands in "a.b". With two or fewer splits the loop does not run and the
            // model goes straight into the root.
            for (int i = 0; i + 2 < nameSplits.Length; i++)
            {
                currentName.Append(nameSplits[i]);
                oldCategory = currentCategory;
                // treeHash is keyed by the dotted full name built so far, so categories are shared
                // between models. Models "a.b.x.y" and "a.c.x.y" both reuse the single "a"
                // category, which gets "a.b" and "a.c" as children.
                currentCategory = (XModelCategory)treeHash[currentName.ToString()];
                if (currentCategory == null)
                {
                    XModelCategory newCategory = new XModelCategory(nameSplits[i], currentName.ToString());

                    // A new category is attached to its parent before it is registered in
                    // treeHash. Later models then find it by full name without walking the tree.
                    oldCategory.AddCategory(newCategory);
                    currentCategory = newCategory;

                    treeHash.Add(currentName.ToString(), currentCategory);
                }
                // The separator is appended only after the lookup, so keys never end with a dot
                // ("a", "a.b" and not "a.").
                currentName.Append('.');
            }
            // If every lookup succeeded, currentCategory is an existing node, and the model is
            // added next to any models already there. Nothing here checks for duplicates.
            currentCategory.AddXModel(model);
        }

        /// <summary>Creates a XModelCategory</summary>
        /// <param name="name">string name of the XModelCategory.</param>
        /// <param name="fullName">string full name of the XModelCategory.</param>
        protected XModelCategory(string name, string fullName)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (fullName == null)
            {
                throw new ArgumentNullException("fullName");
            }
            this.name = name;
            this.fullName = fullName;
        }
        /// <summary> retrieves the full name of the category. </summary>
        public string FullName
        {
            get
            {
                return fullName;
            }
        }

        /// <summary> retrieves the  name of the category. </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary> Retrieves all XModelCategories on this category.</summary>
        public XModelCategory[] SubCategories
        {
            get
            {
                if (categories == null)
                {
                    return new XModelCategory[0];
                }
                return categories.ToArray();
            }
        }
    }
} //ns
