/*
 * Empty abstract base shared by every XML mapping attribute defined here.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	public abstract class XMLSaverAttribute: System.Attribute {
		protected XMLSaverAttribute() {}
	}

}
