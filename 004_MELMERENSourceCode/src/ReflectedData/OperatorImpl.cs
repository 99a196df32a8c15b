using System;
using MELMEREN.CodeCompletion;
using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData
{
    /// <summary>
    /// Represents the .Net operator member.
    /// </summary>
    public abstract class Operator : AccessTypeMember, IOperator, ICodeCompletionObject
    {
        /// <summary>
        /// Initializes a symbol operator or a cast operator.
        /// </summary>
        /// <param name="parentEntity">Specifies the object that will contain the operator in construction.</param>
        /// <param name="info">Specifies the method info with which the operator is created.</param>
        /// <param name="parentObfuscated">Determines whether the method info is from an obfuscated assembly.</param>
        /// <returns>An operator.</returns>
        public static Operator CreateOperator(LanguageEntity parentEntity, MethodInfo info, bool parentObfuscated) {
            // Symbol operators are tried first; a name that matches neither table gives null, so
            // callers must expect null for ordinary methods.
            OperatorSymbol op;
            if (SymbolOperator.GetOperator(info.Name, out op))
                return new SymbolOperator(parentEntity, op, info, parentObfuscated);
            // imp is true for op_Implicit and false for op_Explicit.
            bool imp;
            if (CastOperator.GetCastOperator(info.Name, out imp))
                return new CastOperator(parentEntity, imp, info, parentObfuscated);
            return null;
        }
        [CLSCompliant(false)]
        protected TypeReference _type;
        /// <summary>
        /// The metadata name is kept so that code completion shows names such as op_Addition
        /// instead of the symbol.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Access comes directly from the method attributes because an operator is a single method,
        /// not a property with accessors.
        /// </summary>
        protected Operator(LanguageEntity parentEntity, MethodInfo info, bool parentObfuscated) : base(parentEntity, Method.GetAccessFor(info.Attributes), parentObfuscated, info) {
            _type = TypeReference.FromSystemType(this, info.ReturnType);
            name = info.Name;
        }

        /// <summary>
        /// Returns the code of this method.
        /// </summary>
        public ICodeValue Code {
            // Compiled members have no source body, so every operator shares the same reflected
            // code value.
            get { return ReflectedCodeValue.Instance; }
        }

        /// <summary>
        /// Determines the return type of this method.
        /// </summary>
        [CLSCompliant(false)]
        public ITypeReference Type {
            get { return _type; }
        }

        /// <summary>
        /// Returns the scope of this object.
        /// </summary>
        public override IMemberScopeValue Scope {
            // Operators are always static, so the scope is fixed at class level.
            get { return MemberScopeValue.ClassValue; }
        }

        /// <summary>
        /// Determines hiding of this object is allowed or not.
        /// </summary>
        public override IBooleanValue IsHiding {
            get { return BooleanValue.FalseValue; }
        }

        string ICodeCompletionObject.Name {
            get { return name; }
        }
    }

    /// <summary>
    /// Represents the .Net symbol operator member.
    /// </summary>
    public class SymbolOperator : Operator, ISymbolOperator, ICodeCompletionObject, ICodeCompletionContainer, ICodeCompletionParameters
    {
        private OperatorSymbolValue oper;
        private SimpleFormalParameter leftParameter;
        private SimpleFormalParameter rightParameter;
        private BooleanValue isBinary;

        /// <summary>
        /// Initializes a the type of operator.
        /// </summary>
        /// <param name="name">Specifies the method name from which the operator is retrieved.</param>
        /// <param name="res">Keeps the operator that is retrieved from the name.</param>
        /// <returns>True when the name denotes a symbol operator; otherwise false.</returns>
        public static bool GetOperator(string name, out OperatorSymbol res) {
            // Maps the CLS special names to symbols; any name not listed, including a name that is
            // not an operator at all, returns false.
            OperatorSymbol resOp;
            switch (name)
            {
                case "op_Decrement":
                    resOp = OperatorSymbol.Decrement;
                    break;
                case "op_False":
                    resOp = OperatorSymbol.False;
                    break;
                case "op_Increment":
                    resOp = OperatorSymbol.Increment;
                    break;
                case "op_LogicalNot":
                    resOp = OperatorSymbol.LogicalNot;
                    break;
                case "op_OnesComplement":
                    resOp = OperatorSymbol.OnesComplement;
                    break;
                case "op_True":
                    resOp = OperatorSymbol.True;
                    break;
                // Unary minus and unary plus share their symbols with the binary forms; the
                // parameter count, read through IsBinary, tells them apart.
                case "op_UnaryNegation":
                    resOp = OperatorSymbol.Subtraction;
                    break;
                case "op_UnaryPlus":
                    resOp = OperatorSymbol.Addition;
                    break;
                case "op_Addition":
                    resOp = OperatorSymbol.Addition;
                    break;
                case "op_BitwiseAnd":
                    resOp = OperatorSymbol.BitwiseAnd;
                    break;
                case "op_BitwiseOr":
                    resOp = OperatorSymbol.BitwiseOr;
                    break;
                case "op_Division":
                    resOp = OperatorSymbol.Division;
                    break;
                case "op_Equality":
                    resOp = OperatorSymbol.Equality;
                    break;
                case "op_ExclusiveOr":
                    resOp = OperatorSymbol.ExclusiveOr;
                    break;
                case "op_GreaterThan":
                    resOp = OperatorSymbol.GreaterThan;
                    break;
                case "op_GreaterThanOrEqual":
                    resOp = OperatorSymbol.GreaterThanOrEqual;
                    break;
                case "op_Inequality":
                    resOp = OperatorSymbol.Inequality;
                    break;
                case "op_LeftShift":
                    resOp = OperatorSymbol.LeftShift;
                    break;
                case "op_LessThan":
                    resOp = OperatorSymbol.LessThan;
                    break;
                case "op_LessThanOrEqual":
                    resOp = OperatorSymbol.LessThanOrEqual;
                    break;
                case "op_Modulus":
                    resOp = OperatorSymbol.Modulus;
                    break;
                case "op_Multiply":
                    resOp = OperatorSymbol.Multiply;
                    break;
                case "op_RightShift":
                    resOp = OperatorSymbol.RightShift;
                    break;
                case "op_Subtraction":
                    resOp = OperatorSymbol.Subtraction;
                    break;
                default:
                    // The out value must be assigned even on failure; Addition is only a
                    // placeholder and has no meaning when the method returns false.
                    res = OperatorSymbol.Addition;
                    return false;
            }
            res = resOp;
            return true;
        }

        /// <summary>
        /// Initializes a symbol operator.
        /// </summary>
        /// <param name="parentEntity">Specifies the object that will contain the operator in construction.</param>
        /// <param name="op">Specifies the operator symbol of the object in construction.</param>
        /// <param name="info">Specifies the method info with which the operator is created.</param>
        /// <param name="parentObfuscated">Determines whether the method info is from an obfuscated assembly.</param>
        public SymbolOperator(LanguageEntity parentEntity, OperatorSymbol op, MethodInfo info, bool parentObfuscated)
            : base(parentEntity, info, parentObfuscated) {
            oper = OperatorSymbolValue.GetOperatorSymbolValue(op);
            ParameterInfo[] parameters = info.GetParameters();
            // Assumes at least one parameter; a method with an operator name and no parameters
            // would throw here.
            leftParameter = new SimpleFormalParameter(this, parameters[0]);
            // For a unary operator the right parameter refers to the same object as the left, so
            // RightParameter is never null; use IsBinary to tell the cases apart.
            rightParameter = parameters.Length > 1 ? new SimpleFormalParameter(this, parameters[1]) : leftParameter;
            // More than one parameter makes the operator binary; parameters after the second are
            // ignored.
            isBinary = BooleanValue.GetBooleanValue(parameters.Length > 1);
        }

        /// <summary>
        /// Extracts attributes from a custom attribute provider and adds them into the extra services of this object.
        /// </summary>
        /// <param name="attributes">Specifies the custom attribute provider who's attributes must be extracted.</param>
        protected override void DemandAttributes(object attributes) {
            LanguageEntity.CopyAttributeTo(attributes, AttributeTarget.All, attributeProvider.GetCustomAttributes(false));
        }

        /// <summary>
        /// Determines whether this member is unsafe.
        /// </summary>
        public override IBooleanValue IsUnsafeMember {
            get {
                // For a unary operator both checks look at the same parameter, which gives the
                // correct result.
                if (((IHasType)rightParameter).Type.IsUnsafe || ((IHasType)leftParameter).Type.IsUnsafe)
                    return BooleanValue.TrueValue;
                return BooleanValue.FalseValue;
            }
        }

        /// <summary>
        /// Determines the operator symbol of this object.
        /// </summary>
        public IOperatorSymbolValue Operator {
            get { return oper; }
        }

        /// <summary>
        /// Determines whether this object is binary.
        /// </summary>
        public IBooleanValue IsBinary {
            get { return isBinary; }
        }

        /// <summary>
        /// Returns the left formal parameter of this object if any.
        /// </summary>
        public ISimpleFormalParameter LeftParameter {
            get { return leftParameter; }
        }

        /// <summary>
        /// Returns the right formal parameter of this object if any.
        /// </summary>
        public ISimpleFormalParameter RightParameter {
            get { return rightParameter; }
        }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get { return CodeCompletionClassification.SymbolOperator; }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get { return this; }
        }

        ITypeLiteral ICodeCompletionObject.Type {
            get { return _type.Value; }
        }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
            get { return this; }
        }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
                // Operators drop the Single flag and get the Operator flag instead, so completion
                // can present them differently from ordinary members.
                result &= ~CodeCompletionAdditionals.Single;
                result |= CodeCompletionAdditionals.Operator;
                return result;
            }
        }

        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) { }

        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
            if (nameFilter == null || nameFilter == leftParameter.Name.Value)
                result.Add(leftParameter);
            // Without this check a unary operator would list its only parameter twice, because
            // rightParameter is the same object as leftParameter.
            if (isBinary.Value)
                if (nameFilter == null || nameFilter == rightParameter.Name.Value)
                    result.Add(rightParameter);
        }

        int ICodeCompletionParameters.Count {
            // Count and the indexer below must agree: index 1 is valid only for binary operators.
            get { return isBinary.Value ? 2 : 1; }
        }

        ICodeCompletionObject ICodeCompletionParameters.this[int index] {
            get {
                switch (index)
                {
                    case 0:
                        return leftParameter;
                    case 1:
                        if (isBinary.Value)
                            return rightParameter;
                        break;
                }
                // Reached for a negative index, an index above 1, or index 1 on a unary operator.
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }

    /// <summary>
    /// Represents the .Net cast operator member.
    /// </summary>
    public class CastOperator : Operator, ICastOperator, ICodeCompletionObject, ICodeCompletionContainer, ICodeCompletionParameters
    {
        /// <summary>
        /// Initializes the type of cast the method represents.
        /// </summary>
        /// <param name="name">Specifies the method name from which the cast type is retrieved.</param>
        /// <param name="imp">Holds the type of cast the method represents.</param>
        /// <returns>True when the name denotes a cast operator; otherwise false.</returns>
        public static bool GetCastOperator(string name, out bool imp) {
            // The out flag is false whenever the method returns false, so it carries meaning only
            // on success.
            if (name == "op_Implicit")
                imp = true;
            else if (name == "op_Explicit")
                imp = false;
            else {
                imp = false;
                return false;
            }
            return true;
        }

        private BooleanValue imp;
        private SimpleFormalParameter sourceParameter;

        /// <summary>
        /// Extracts attributes from a custom attribute provider and adds them into the extra services of this object.
        /// </summary>
        /// <param name="attributes">Specifies the custom attribute provider who's attributes must be extracted.</param>
        protected override void DemandAttributes(object attributes) {
            LanguageEntity.CopyAttributeTo(attributes, AttributeTarget.All, attributeProvider.GetCustomAttributes(false));
        }

        /// <summary>
        /// Initializes a cast operator.
        /// </summary>
        /// <param name="parentEntity">Specifies the object that will contain the operator in construction.</param>
        /// <param name="implicitCast">Holds the type of cast the method represents.</param>
        /// <param name="info">Specifies the method info with which the operator is created.</param>
        /// <param name="parentObfuscated">Determines whether the method info is from an obfuscated assembly.</param>
        public CastOperator(LanguageEntity parentEntity, bool implicitCast, MethodInfo info, bool parentObfuscated)
            : base(parentEntity, info, parentObfuscated) {
            imp = BooleanValue.GetBooleanValue(implicitCast);
            // A conversion operator has exactly one source parameter; only the first one is read.
            sourceParameter = new SimpleFormalParameter(this, info.GetParameters()[0]);
        }

        /// <summary>
        /// Determines whether this member is unsafe.
        /// </summary>
        public override IBooleanValue IsUnsafeMember {
            get {
                if (((IHasType)sourceParameter).Type.IsUnsafe)
                    return BooleanValue.TrueValue;
                return BooleanValue.FalseValue;
            }
        }

        /// <summary>
        /// Determines whether this object is an implicit cast.
        /// </summary>
        public IBooleanValue Implicit {
            get { return imp; }
        }

        /// <summary>
        /// Returns the source parameter of this object.
        /// </summary>
        public ISimpleFormalParameter SourceParameter {
            get { return sourceParameter; }
        }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get { return CodeCompletionClassification.CastOperator; }
        }

        string ICodeCompletionObject.Name {
            // The name is rebuilt from the implicit flag and matches the metadata name stored by
            // the base class.
            get { return imp.Value ? "op_Implicit" : "op_Explicit"; }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get { return this; }
        }

        ITypeLiteral ICodeCompletionObject.Type {
            get { return _type.Value; }
        }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
            get { return this; }
        }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
                result &= ~CodeCompletionAdditionals.Single;
                result |= CodeCompletionAdditionals.Operator;
                return result;
            }
        }

        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) { }

        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
            if (nameFilter == null || nameFilter == sourceParameter.Name.Value)
                result.Add(sourceParameter);
        }

        int ICodeCompletionParameters.Count {
            get { return 1; }
        }

        ICodeCompletionObject ICodeCompletionParameters.this[int index] {
            get {
                switch (index)
                {
                    case 0:
                        return sourceParameter;
                }
                // The only valid index is 0, matching Count.
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
