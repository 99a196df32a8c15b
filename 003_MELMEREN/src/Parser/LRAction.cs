namespace MELMEREN.Parser
{
using System;

/// <summary>
/// Represents an LR action.
/// </summary>
public class LRAction {
    /// <summary>
    /// Represents an empty LR action array.
    /// </summary>
    public static readonly LRAction[] EmptyArray = new LRAction[0];

    /// <summary>
    /// Represents an action of the LR action.
    /// </summary>
    public readonly Action Action;

    /// <summary>
    /// Represents a target LR state of the LR action.
    /// </summary>
    public readonly LRState Target;

    /// <summary>
    /// Represents a associated grammar rule of the LR action.
    /// </summary>
    public readonly Rule Rule;

    /// <summary>
    /// Initializes an instance.
    /// </summary>
    /// <param name="action">An action of the LR action.</param>
    /// <param name="target">A target of the LR action.</param>
    /// <param name="rule">A rule of the LR action.</param>
    public LRAction(Action action, LRState target, Rule rule) {
        this.Action = action;
        this.Target = target;
        this.Rule = rule;
    }

    /// <summary>
    /// Determines whether the object is equals to this object.
    /// </summary>
    /// <param name="obj">An object to test.</param>
    /// <returns>true if the object is same.</returns>
    public override bool Equals(object obj) {
        LRAction item = obj as LRAction;
        // Target and Rule are compared by reference, so actions built separately from the same
        // objects are equal.
        return item != null && Action == item.Action && object.ReferenceEquals(Target, item.Target) && object.ReferenceEquals(Rule, item.Rule);
    }

    /// <summary>
    /// Returns the hash code of the object.
    /// </summary>
    /// <returns>A 32-bit signed integer hash code.</returns>
    public override int GetHashCode() {
        // The XOR skips null parts, which agrees with the reference-based Equals.
        int hashCode = Action.GetHashCode();
        if(Target != null) {
            hashCode ^= Target.GetHashCode();
        }

        if(Rule != null) {
            hashCode ^= Rule.GetHashCode();
        }

        return hashCode;
    }
}
}
