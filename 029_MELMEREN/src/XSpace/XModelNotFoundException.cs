using System;
using System.Globalization;
using MELMEREN.XUtility;
using RENSANIA;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// No model of the name asked for was found in the model folders.
	/// </summary>
	[Serializable]
	public class XModelNotFoundException : XRtlException
	{
		private readonly string modelName;

		/// <summary>
		/// The message names the model, as in "Model not found: MELMEREN.57".
		/// </summary>
		public XModelNotFoundException(string modelName)
			: base(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XModel.NotFound"), modelName)
		{
			this.modelName = modelName;
		}

		public XModelNotFoundException(string modelName, Exception innerException)
			: base(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XModel.NotFound") + ": " + modelName, innerException)
		{
			this.modelName = modelName;
		}

		/// <summary>
		/// The name of the model that was not found.
		/// </summary>
		public string ModelName
		{
			get { return modelName; }
		}
	}
}
