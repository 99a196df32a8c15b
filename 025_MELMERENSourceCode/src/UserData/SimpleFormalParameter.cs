using System;
using MELMEREN.SourceCode.UserData;



namespace MELMEREN.SourceCode.UserData
{
	public class SimpleFormalParameter : FormalParameter, ISimpleFormalParameter
	{
		/// <summary>
		/// Creates a deeply cloned parameter.
		/// </summary>
		/// <param name="parameter">The source parameter to be cloned.</param>
		/// <returns>The cloned parameter.</returns>
		/// <exception cref="System.ArgumentNullException">The <paramref name="parameter"/> is null.</exception>
		public static SimpleFormalParameter CreateDeepClone(ISimpleFormalParameter parameter)
		{
			if (parameter == null)
				throw new ArgumentNullException("parameter");

            // Owner, name and type start as null, and the source's values are applied through
            // OnCreateDeepClone before the clone is returned.
            SimpleFormalParameter clone = new SimpleFormalParameter(null, null, null);

			clone.OnCreateDeepClone(parameter);

			return clone;
		}

		#region Constructors

        /// <summary>
        /// Protected, so only derived classes can build from loader info.
        /// </summary>
        protected SimpleFormalParameter(XmlLoaderInfo info)
            : base(info)
		{
		}

        public SimpleFormalParameter(DataObject owner, string name, ITypeReference type)
            : base(owner, name, type)
		{
		}

		#endregion
	}
}
