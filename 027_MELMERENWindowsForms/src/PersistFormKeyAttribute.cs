using System;

namespace MELMEREN.Windows.Forms
{
    /// <summary>
    /// Not inherited, so each form class needs its own attribute or gets its type name as key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class PersistFormKeyAttribute : System.Attribute
    {
        private string name;
		/// <summary>
		/// The key in which to store settings of this Form.
		/// </summary>
		/// <param name="name"></param>
        public PersistFormKeyAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }
    }
}
