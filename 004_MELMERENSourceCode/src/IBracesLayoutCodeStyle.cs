namespace MELMEREN.SourceCode
{
  /// <summary>
  /// Represents the braces layout part of the code style.
  /// </summary>
  public interface IBracesLayoutCodeStyle
  {
    /// <summary>
    /// Specifies the placement of braces for type declarations as well as
    /// namespace declarations.
    /// </summary>
    ParenthesisLayoutStyle TypeAndNamespaceDeclaration {
      // Namespace declarations use this same setting; they have no setting of their own.
      get;
      set;
    }

    /// <summary>
    /// Specifies the placement of braces for delegate, field, property, indexer,
    /// method, operator conversion methods,event and constructor declarations.
    /// </summary>
    ParenthesisLayoutStyle MemberDeclaration {
      get;
      set;
    }

    /// <summary>
    /// Specifies the placement of braces for all other kinds of layout.
    /// </summary>
    ParenthesisLayoutStyle Other {
      get;
      set;
    }

    /// <summary>
    /// Specifies the layout of empty braces (i.e. braces pair with nothing between).
    /// </summary>
    bool PlaceEmptyTogether {
      // Applies only to brace pairs with nothing between them. Other pairs follow the three layout
      // properties.
      get;
      set;
    }
  }
}
