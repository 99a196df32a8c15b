/*
 * Holds the configurations of one project, with lookup by name or by position, and admits only
 * ProjectConfiguration items.
 */
using System;

namespace MELMEREN.SourceCode.Project
{
    public class ProjectConfigurationCollection : UserData.DataObject.DataObjectCollection
    {
        public ProjectConfigurationCollection(Project project)
            : base(project)
        { }

        /// <summary>
        /// Scans in order and returns the first configuration whose Name equals the argument
        /// exactly, or null when none matches. A null or empty name throws ArgumentNullException.
        /// </summary>
        public ProjectConfiguration this[string name]
        {
            get
            {
                if (name == null || name.Length == 0)
                {
                    throw new ArgumentNullException("name");
                }
                foreach (ProjectConfiguration cfg in this)
                {
                    if (cfg.Name == name)
                    {
                        return cfg;
                    }
                }
                return null;
            }
        }
        public ProjectConfiguration this[int index]
        {
            get
            {
                return (ProjectConfiguration)this.GetAt(index);
            }
        }
        protected override void OnValidate(object value)
        {
            if (!(value is ProjectConfiguration))
            {
                throw new System.ArgumentOutOfRangeException("value");
            }
            base.OnValidate(value);
        }
    }
}
