using System;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Event arguments for an event that passes a folding outline to world.
  /// </summary>
  public class FoldingOutlineEventArgs :
    EventArgs
  {
    private readonly Document document;
    private readonly IFoldingOutline outline;

    /// <summary>
    /// Constructs a new <c>FoldingOutlineEventArgs</c> as required.
    /// </summary>
    public FoldingOutlineEventArgs(Document document, IFoldingOutline outline)
    {
      // Both values are required, so handlers can use Document and Outline without null checks.
      if(document == null)
        throw new ArgumentNullException("document");
      if(outline == null)
        throw new ArgumentNullException("outline");

      this.document = document;
      this.outline = outline;
    }

    /// <summary>
    /// Gets the document which fired this event.
    /// </summary>
    public Document Document
    {
      get { return document; }
    }

    /// <summary>
    /// Gets the outline which fires this event.
    /// </summary>
    public IFoldingOutline Outline
    {
      get { return outline; }
    }
  }
}
