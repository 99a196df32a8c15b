/*
 * Holds three internal string constants, and the private constructor keeps the class from being
 * instantiated, so it serves only as a holder for them.
 */
namespace MELMEREN.Activation
{
	internal sealed class InfoStrings
	{
		internal const string __ZFEXTKbF4 = "ZFEXTKbF4p3Mo7f6O2Q+SA==";
		internal const string __Ei6YsQwn = "Ei6YsQwnILQNpBELMPKKVY7WiJHDo8FI0JFoTGW0fu0=";
		internal const string __mqsq46O9S = "mqsq46O9SuwiuDsyqrIZPhR10D/7xxQl6RzZswUcS1g=";

		private InfoStrings()
		{
		}
	}
}
