/*
 * Declares a debugger value with a type, a name and a settable value, which can nest child values
 * through ValueExpressions, and a read-only indexed collection of such values.
 */
using System;


namespace MELMEREN.IDE.Debugger
{
    public interface IValueExpression : IDisposable
    {
        string Type { get; }
        string Name { get; }
        string Value { get; set; }
        bool IsDisposed { get; }

        IValueExpressionCollection ValueExpressions { get; }
        bool HasValueExpressions { get; }
        bool IsValidValue { get; }

	    IDebugger Debugger { get; }
    }

    public interface IValueExpressionCollection : System.Collections.IEnumerable
    {
        int Count { get; }
        IValueExpression this[int index] { get; }
    }
}
