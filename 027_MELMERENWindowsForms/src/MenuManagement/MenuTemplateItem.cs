using System;
using System.Collections.Generic;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.Localization;

namespace MELMEREN.Windows.Forms.MenuManagement {
  /// <summary>
  /// An abstract base class for items of a <see cref="MenuTemplate"/>.
  /// </summary>
  public abstract class MenuTemplateItem {
    /// <summary>
    /// When implemented by a derived class, initializes a new instance of the <see cref="MenuTemplateItem"/> class.
    /// </summary>
    protected MenuTemplateItem() {
    }
  }

  /// <summary>
  /// Defines a separator between menu items.
  /// </summary>
  public sealed class MenuTemplateSeparator : MenuTemplateItem {
    /// <summary>
    /// The default (and only) instance of the class.
    /// </summary>
    public static MenuTemplateSeparator DefaultInstance = new MenuTemplateSeparator();

    /// <summary>
    /// The private constructor keeps DefaultInstance as the only separator, so separators can be
    /// compared by reference.
    /// </summary>
    private MenuTemplateSeparator() {
    }
  }

  /// <summary>
  /// An abstract base class for <see cref="MenuTemplateItem"/> that supports hiding.
  /// </summary>
  public abstract class MenuTemplateHideableItem : MenuTemplateItem {
    private IPredicate visibility;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateHideableItem"/> class.
    /// </summary>
    /// <param name="visibility">Initial value of the <see cref="Visibility"/> property.</param>
    /// <exception cref="ArgumentNullException"><paramref name="visibility"/> is a null reference.</exception>
    public MenuTemplateHideableItem(IPredicate visibility) {
      // Visibility is never null after construction, because both the constructor and the setter
      // reject null, so readers can evaluate it without a check.
      if (visibility == null) {
        throw new ArgumentNullException("visibility");
      }
      this.visibility = visibility;
    }

    /// <summary>
    /// The predicate that determines whether the item is visible.
    /// </summary>
    public IPredicate Visibility {
      get {
        return visibility;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException();
        }
        // A predicate equal to the current one by reference raises no event. Assigning a different
        // predicate instance always notifies, even if it would evaluate the same way.
        if (value != visibility) {
          visibility = value;
          FireVisibilityChanged();
        }
      }
    }

    /// <summary>
    /// Occurs after a new value has been assigned to the <see cref="Visibility"/> property.
    /// </summary>
    public event EventHandler VisibilityChanged;

    private void FireVisibilityChanged() {
      // The delegate is copied to a local so that a handler unsubscribing between the null check
      // and the call cannot cause a null invocation.
      EventHandler eh = VisibilityChanged;
      if (eh != null) {
        eh(this, EventArgs.Empty);
      }
    }
  }

  /// <summary>
  /// Used as an item of a <see cref="MenuTemplate"/>.
  /// </summary>
  public class MenuTemplateCommand : MenuTemplateHideableItem {
    private IUICommand uiCommand;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateCommand"/> class with a <see langword="null"/> reference as its <see cref="UICommand"/> property's initial value.
    /// </summary>
    public MenuTemplateCommand()
      : this(null) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateCommand"/> class.
    /// </summary>
    /// <param name="uiCommand">Initial value of the <see cref="UICommand"/> property.</param>
    public MenuTemplateCommand(IUICommand uiCommand)
      : this(PrimitivePredicate.True, uiCommand) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateCommand"/> class.
    /// </summary>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="uiCommand">Initial value of the <see cref="UICommand"/> property.</param>
    public MenuTemplateCommand(IPredicate visibility, IUICommand uiCommand)
      : base(visibility) {
      this.uiCommand = uiCommand;
    }

    /// <summary>
    /// The <see cref="IUICommand"/> that the item represents.
    /// </summary>
    public IUICommand UICommand {
      get {
        return uiCommand;
      }
      set {
        // Only a different reference raises UICommandChanged. Null is an allowed value both here
        // and in the constructor, meaning the item has no command. The old value is kept so
        // listeners receive both old and new.
        if (value != uiCommand) {
          IUICommand oldUICommand = uiCommand;
          uiCommand = value;
          FireUICommandChanged(oldUICommand, uiCommand);
        }
      }
    }

    /// <summary>
    /// Occurs after a new value has been assigned to the <see cref="UICommand"/> property.
    /// </summary>
    public event UICommandChangeEventHandler UICommandChanged;

    private void FireUICommandChanged(IUICommand oldUICommand, IUICommand newUICommand) {
      UICommandChangeEventHandler eh = UICommandChanged;
      if (eh != null) {
        eh(this, new UICommandChangeEventArgs(oldUICommand, newUICommand));
      }
    }
  }

  /// <summary>
  /// An abstract base class for menu items that have subitems (such as <see cref="MenuTemplateSubmenu"/>).
  /// </summary>
  public abstract class MenuTemplateAbstractSubmenu : MenuTemplateHideableItem {
    private MenuTemplate items;
    private string icon;
    private IPredicate availability;

    /// <summary>
    /// When implemented by a derived class, gets the text of the menu item.
    /// </summary>
    public abstract string DisplayCaption {
      get;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateAbstractSubmenu"/> class with <see cref="string.Empty"/>
    /// as the initial value of the <see cref="Icon"/> property.
    /// </summary>
    /// <param name="items">Initial value of the <see cref="Items"/> property.</param>
    public MenuTemplateAbstractSubmenu(MenuTemplate items)
      : this(string.Empty, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateAbstractSubmenu"/> class with <see cref="string.Empty"/>
    /// as the initial value of the <see cref="Icon"/> property.
    /// </summary>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="items">Initial value of the <see cref="Items"/> property.</param>
    public MenuTemplateAbstractSubmenu(IPredicate visibility, MenuTemplate items)
      : this(string.Empty, visibility, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateAbstractSubmenu"/> class.
    /// </summary>
    /// <param name="icon">Initial value of the <see cref="Icon"/> property.</param>
    /// <param name="items">Initial value of the <see cref="Items"/> property.</param>
    /// <exception cref="ArgumentNullException"><paramref name="icon"/> is a null reference.</exception>
    public MenuTemplateAbstractSubmenu(string icon, MenuTemplate items)
      : this(icon, PrimitivePredicate.True, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateAbstractSubmenu"/> class.
    /// </summary>
    /// <param name="icon">Initial value of the <see cref="Icon"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="items">Initial value of the <see cref="Items"/> property.</param>
    /// <exception cref="ArgumentNullException"><paramref name="icon"/> is a null reference.</exception>
    public MenuTemplateAbstractSubmenu(string icon, IPredicate visibility, MenuTemplate items)
      : base(visibility) {
      // Icon is never null, both here and in the setter. An empty string is the default used by
      // the shorter constructors.
      if (icon == null) {
        throw new ArgumentNullException("icon");
      }
      this.icon = icon;
      // Items is not checked for null here.
      this.items = items;
      // Availability has no constructor parameter and always starts as PrimitivePredicate.True, so
      // a new submenu is enabled until the property is set.
      availability = PrimitivePredicate.True;
    }

    /// <summary>
    /// The names of the image and the overlay image to display when the item is rendered using icons.
    /// </summary>
    public string Icon {
      get {
        return icon;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException();
        }
        // Comparison is by string value, so assigning an equal string raises no IconChanged.
        if (value != icon) {
          icon = value;
          FireIconChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// The predicate that determines whether the item is enabled (available).
    /// </summary>
    public IPredicate Availability {
      get {
        return availability;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException();
        }
        if (value != availability) {
          availability = value;
          FireAvailabilityChanged(EventArgs.Empty);
        }
      }
    }
    /// <summary>
    /// The items of the submenu.
    /// </summary>
    public MenuTemplate Items {
      get {
        return items;
      }
      set {
        // Items may be null, and submenus built without items start that way. Listeners receive
        // the previous and the new template, so they can detach from the old one.
        if (value != items) {
          MenuTemplate oldItems = items;
          items = value;
          FireItemsChanged(oldItems, items);
        }
      }
    }

    /// <summary>
    /// Occurs after the value of the <see cref="DisplayCaption"/> property has changed.
    /// </summary>
    public event EventHandler DisplayCaptionChanged;
    /// <summary>
    /// Occurs after a new value has been assigned to the <see cref="Icon"/> property
    /// </summary>
    public event EventHandler IconChanged;
    /// <summary>
    /// Occurs after a new value has been assigned to the <see cref="Availability"/> property
    /// </summary>
    public event EventHandler AvailabilityChanged;
    /// <summary>
    /// Occurs after a new value has been assigned to the <see cref="Items"/> property
    /// </summary>
    public event MenuTemplateChangeHandler ItemsChanged;

    /// <summary>
    /// Raises the <see cref="DisplayCaptionChanged"/> event.
    /// </summary>
    protected void FireDisplayCaptionChanged(EventArgs e) {
      EventHandler eh = DisplayCaptionChanged;
      if (eh != null) {
        eh(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="IconChanged"/> event.
    /// </summary>
    protected void FireIconChanged(EventArgs e) {
      EventHandler eh = IconChanged;
      if (eh != null) {
        eh(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="AvailabilityChanged"/> event.
    /// </summary>
    protected void FireAvailabilityChanged(EventArgs e) {
      EventHandler eh = AvailabilityChanged;
      if (eh != null) {
        eh(this, e);
      }
    }

    /// <summary>
    /// Raises the <see cref="ItemsChanged"/> event.
    /// </summary>
    private void FireItemsChanged(MenuTemplate oldItems, MenuTemplate newItems) {
      MenuTemplateChangeHandler mch = ItemsChanged;
      if (mch != null) {
        mch(this, new MenuTemplateChangeArgs(oldItems, newItems));
      }
    }
  }

  /// <summary>
  /// Used as an item of a <see cref="MenuTemplate"/> to represent a submenu.
  /// </summary>
  public class MenuTemplateSubmenu : MenuTemplateAbstractSubmenu {

    private string caption;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property and with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    public MenuTemplateSubmenu(string caption)
      : this(caption, PrimitivePredicate.True) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    public MenuTemplateSubmenu(string caption, IPredicate visibility)
      : this(caption, string.Empty, visibility) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property and <code>null</code> as
    /// the initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    public MenuTemplateSubmenu(string caption, string icon)
      : this(caption, icon, PrimitivePredicate.True) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>null</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    public MenuTemplateSubmenu(string caption, string icon, IPredicate visibility)
      : this(caption, icon, visibility, null) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property and with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    public MenuTemplateSubmenu(string caption, MenuTemplate items)
      : this(caption, string.Empty, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    public MenuTemplateSubmenu(string caption, IPredicate visibility, MenuTemplate items)
      : this(caption, string.Empty, visibility, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    public MenuTemplateSubmenu(string caption, string icon, MenuTemplate items)
      : this(caption, icon, PrimitivePredicate.True, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateSubmenu"/> class.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    /// <exception cref="ArgumentNullException"><paramref name="caption"/> is a <see langword="null"/> reference.</exception>
    public MenuTemplateSubmenu(string caption, string icon, IPredicate visibility, MenuTemplate items)
      : base(icon, visibility, items) {
      // The null check runs after the base constructor, so a null icon or visibility is reported
      // before a null caption.
      if (caption == null) {
        throw new ArgumentNullException("caption");
      }
      this.caption = caption;
    }


    /// <summary>
    /// Gets the <see cref="Caption"/> of the item.
    /// </summary>
    public sealed override string DisplayCaption {
      get {
        return caption;
      }
    }

    /// <summary>
    /// The string that the client uses to identify the item.
    /// </summary>
    public string Caption {
      get {
        return caption;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException();
        }
        // An equal string raises no event. Since DisplayCaption returns this same field,
        // DisplayCaptionChanged tracks every change of Caption.
        if (value != caption) {
          caption = value;
          FireDisplayCaptionChanged(EventArgs.Empty);
        }
      }
    }
  }

  /// <summary>
  /// Used as an item of a <see cref="MenuTemplate"/> to represent a submenu.
  /// </summary>
  public class MenuTemplateLocalizedSubmenu : MenuTemplateAbstractSubmenu {
    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property and with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption)
      : this(caption, PrimitivePredicate.True) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption, IPredicate visibility)
      : this(caption, string.Empty, visibility) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property and <code>null</code> as
    /// the initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption, string icon)
      : this(caption, icon, PrimitivePredicate.True) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class  with <code>null</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption, string icon, IPredicate visibility)
      : this(caption, icon, visibility, null) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property and with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption, MenuTemplate items)
      : this(caption, string.Empty, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class with <code>string.Empty</code>
    /// as the initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption, IPredicate visibility, MenuTemplate items)
      : this(caption, string.Empty, visibility, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class with <code>PrimitivePredicate.True</code>
    /// as the initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    public MenuTemplateLocalizedSubmenu(MutableString caption, string icon, MenuTemplate items)
      : this(caption, icon, PrimitivePredicate.True, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateLocalizedSubmenu"/> class.
    /// </summary>
    /// <param name="caption">Initial value of the <see cref="Caption"/> property.</param>
    /// <param name="icon">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Icon"/> property.</param>
    /// <param name="visibility">Initial value of the <see cref="MenuTemplateHideableItem.Visibility"/> property.</param>
    /// <param name="items">Initial value of the <see cref="MenuTemplateAbstractSubmenu.Items"/> property.</param>
    /// <exception cref="ArgumentNullException"><paramref name="caption"/> is a <see langword="null"/> reference.</exception>
    public MenuTemplateLocalizedSubmenu(MutableString caption, string icon, IPredicate visibility, MenuTemplate items)
      : base(icon, visibility, items) {
      // The caption must be non-null before a listener can be attached to it.
      if (caption == null) {
        throw new ArgumentNullException("caption");
      }
      this.caption = caption;
      // Every change of the shared MutableString value surfaces as DisplayCaptionChanged on this
      // item, even when the Caption property itself is never assigned. The subscription lasts
      // until Caption is replaced.
      this.caption.AddChangeListener(caption_Changed);
    }

    /// <summary>
    /// Gets the <see cref="Caption"/> of the item.
    /// </summary>
    public sealed override string DisplayCaption {
      get {
        return caption.Value;
      }
    }

    private MutableString caption;
    /// <summary>
    /// The string that the client uses to identify the item.
    /// </summary>
    public MutableString Caption {
      get {
        return caption;
      }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        if (value != caption) {
          // A new delegate built from the same instance and method compares equal to the one
          // registered earlier, so it removes that registration from the old caption and adds the
          // same handler to the new one. The old caption then no longer raises
          // DisplayCaptionChanged on this item.
          MutableStringChangeEventHandler capChanged = new MutableStringChangeEventHandler(caption_Changed);
          caption.RemoveChangeListener(capChanged);
          caption = value;
          // The listener moves to the new caption before DisplayCaptionChanged fires, so a handler
          // that reads DisplayCaption sees the new caption's value and stays subscribed to later
          // changes of it.
          caption.AddChangeListener(capChanged);
          FireDisplayCaptionChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Forwards a change inside the current MutableString as a change of the display caption. No
    /// arguments are passed, so handlers must read DisplayCaption again to get the new text.
    /// </summary>
    private void caption_Changed() {
      FireDisplayCaptionChanged(EventArgs.Empty);
    }
  }
  
  /// <summary>
  /// A container for a menu.
  /// </summary>
  public class MenuTemplate : MenuTemplateHideableItem, System.Collections.ICollection {
    /// <summary>
    /// The list is readonly and never exposed directly. All changes go through Insert and
    /// RemoveRange, so every change raises ItemAdded or ItemRemoved.
    /// </summary>
    private readonly List<MenuTemplateItem> items;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplate"/> class with
    /// <see cref="PrimitivePredicate.True"/> as its <see cref="MenuTemplateHideableItem.Visibility"/>.
    /// </summary>
    public MenuTemplate()
      : this(PrimitivePredicate.True) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplate"/> class with
    /// <see cref="PrimitivePredicate.True"/> as its <see cref="MenuTemplateHideableItem.Visibility"/>.
    /// </summary>
    /// <param name="items"><see cref="MenuTemplateItem"/> to add to the menu.</param>
    /// <exception cref="ArgumentException">An item in <paramref name="items"/> is a null reference.</exception>
    public MenuTemplate(params MenuTemplateItem[] items)
      : this(PrimitivePredicate.True, items) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplate"/> class with no items.
    /// </summary>
    /// <param name="visibility">Initial value of its <see cref="MenuTemplateHideableItem.Visibility"/>, </param>
    /// <exception cref="ArgumentNullException"><paramref name="visibility"/> is a null reference.</exception>
    public MenuTemplate(IPredicate visibility)
      : this(visibility, null) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplate"/> class.
    /// </summary>
    /// <param name="visibility">Initial value of its <see cref="MenuTemplateHideableItem.Visibility"/>, </param>
    /// <param name="items"><see cref="MenuTemplateItem"/> to add to the menu.</param>
    /// <exception cref="ArgumentNullException"><paramref name="visibility"/> is a null reference.</exception>
    /// <exception cref="ArgumentException">An item in <paramref name="items"/> is a null reference.</exception>
    public MenuTemplate(IPredicate visibility, params MenuTemplateItem[] items)
      : base(visibility) {
      this.items = new List<MenuTemplateItem>();
      // A null array, as passed by the visibility-only constructor, means an empty menu.
      if (items != null) {
        // The whole array is checked before AddRange, so the list never holds a null entry. No
        // ItemAdded events fire during construction, because nobody can be subscribed yet.
        if (System.Array.IndexOf(items, null) >= 0) {
          throw new ArgumentException("Item not set to an instance.", "items");
        }
        this.items.AddRange(items);
      }
    }

    /// <summary>
    /// Gets the number of items in the <see cref="MenuTemplate"/>.
    /// </summary>
    public int Count {
      get {
        return items.Count;
      }
    }

    /// <summary>
    /// Gets the item at <paramref name="index"/>.
    /// </summary>
    public MenuTemplateItem this[int index] {
      get {
        return items[index];
      }
    }

    /// <summary>
    /// Adds <paramref name="item"/> at <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index at which to insert <paramref name="item"/>.</param>
    /// <param name="item">The item to inser.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is négative or greater than <see cref="Count"/>.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="item"/> is a null reference.</exception>
    public void Insert(int index, MenuTemplateItem item) {
      if (item == null) {
        throw new ArgumentNullException("item");
      }
      // Index may equal Count, which appends. Add relies on this by inserting at Count.
      if (index < 0 || index > items.Count) {
        throw new ArgumentOutOfRangeException("index");
      }
      // The item is in the list before ItemAdded fires, so a handler that reads this[index] gets
      // the new item.
      items.Insert(index, item);
      FireItemAdded(index, item);
    }

    /// <summary>
    /// Inserts <paramref name="items"/> at <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index at which to insert <paramref name="items"/>.</param>
    /// <param name="items">The items to insert.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is négative or greater than <see cref="Count"/>.</exception>
    /// <exception cref="ArgumentException">An item in <paramref name="items"/> is a null reference.</exception>
    public void InsertRange(int index, params MenuTemplateItem[] items) {
      if (items == null) {
        throw new ArgumentNullException("items");
      }
      if (index < 0 || index > this.items.Count) {
        throw new ArgumentOutOfRangeException("index");
      }
      // Nulls are rejected before anything is inserted, so a bad array leaves the menu unchanged
      // and raises no ItemAdded events.
      if (System.Array.IndexOf(items, null) >= 0) {
        throw new ArgumentException("Item at " + System.Array.IndexOf(items, null) + " not set to an instance.", "items");
      }
      // Each item goes through Insert one by one, so ItemAdded fires once per item with its final
      // index. Inserting two items at index 1 reports indexes 1 and 2, in array order.
      for (int i = 0, c = items.Length; i < c; i++) {
        Insert(index++, items[i]);
      }
    }

    /// <summary>
    /// Removes <paramref name="item"/> from the <see cref="MenuTemplate"/>.
    /// </summary>
    /// <param name="item">The item to remove.</param>
    /// <exception cref="ArgumentNullException"><paramref name="item"/> is a null reference.</exception>
    public void Remove(MenuTemplateItem item) {
      if (item == null) {
        throw new ArgumentNullException("item");
      }
      // Reference lookup finds only the first occurrence. The same item may be present more than
      // once, since Insert does not reject duplicates, and the other copies stay. An item that is
      // not present is ignored and raises no event.
      int index = items.IndexOf(item);
      if (index >= 0) {
        RemoveAt(index);
      }
    }

    /// <summary>
    /// Removes the item at <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index of the item to remove.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is negative or greater than <see cref="Count"/> minus 1.0</exception>
    public void RemoveAt(int index) {
      RemoveRange(index, 1);
    }

    /// <summary>
    /// Removes <paramref name="count"/> items at <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The first of the item to remove.</param>
    /// <param name="count">The number of items to remove.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is negative or greater than <see cref="Count"/> minus 1.0</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is negative or greater than <see cref="Count"/> minus 1.0</exception>
    public void RemoveRange(int index, int count) {
      // Index may equal Count here. With count 0 this removes nothing and raises no event, which
      // lets Clear call this on an empty menu without throwing.
      if (index < 0 || index > items.Count) {
        throw new ArgumentOutOfRangeException("index");
      }
      // Together with the index check, this keeps index + count within the list, so the loop never
      // reads past the end. For example, Count 5 allows index 3 with count 2 but rejects count 3.
      if (count < 0 || index + count > items.Count) {
        throw new ArgumentOutOfRangeException("count");
      }
      // Each pass removes at the same index, because the later items shift down by one. Removing 3
      // items at index 2 takes the items that were at 2, 3 and 4, and ItemRemoved reports index 2
      // each time. Listeners see one event per item, in order, and Count has already dropped when
      // each event fires.
      while (count-- > 0) {
        // The item is read before removal so that the event can still carry it once it has left
        // the list.
        MenuTemplateItem item = items[index];
        items.RemoveAt(index);
        FireItemRemoved(index, item);
      }
    }

    /// <summary>
    /// Removes all items from the <see cref="MenuTemplate"/>.
    /// </summary>
    public void Clear() {
      RemoveRange(0, items.Count);
    }

    /// <summary>
    /// Adds <paramref name="item"/> to the <see cref="MenuTemplate"/>.
    /// </summary>
    /// <param name="item">The item to add.</param>
    /// <exception cref="ArgumentNullException"><paramref name="item"/> is a null reference.</exception>
    public void Add(MenuTemplateItem item) {
      Insert(items.Count, item);
    }

    /// <summary>
    /// Adds <paramref name="items"/> to the <see cref="MenuTemplate"/>.
    /// </summary>
    /// <param name="items">The items to add.</param>
    /// <exception cref="ArgumentNullException"><paramref name="items"/> is a null reference.</exception>
    /// <exception cref="ArgumentException">An item in <paramref name="items"/> is a null reference.</exception>
    public void Add(params MenuTemplateItem[] items) {
      InsertRange(this.items.Count, items);
    }

    /// <summary>
    /// Occurs when an item is added.
    /// </summary>
    public event MenuTemplateItemsChangeHandler ItemAdded;
    /// <summary>
    /// Occurs when an item is removed.
    /// </summary>
    public event MenuTemplateItemsChangeHandler ItemRemoved;

    private void FireItemAdded(int index, MenuTemplateItem item) {
      MenuTemplateItemsChangeHandler ih = ItemAdded;
      if (ih != null) {
        ih(this, new MenuTemplateItemsChangeArgs(index, item));
      }
    }

    private void FireItemRemoved(int index, MenuTemplateItem item) {
      MenuTemplateItemsChangeHandler ih = ItemRemoved;
      if (ih != null) {
        ih(this, new MenuTemplateItemsChangeArgs(index, item));
      }
    }

    #region ICollection Members

    public bool IsSynchronized {
      get { return false; }
    }

    public void CopyTo(Array array, int index) {
      ((System.Collections.ICollection)items).CopyTo(array, index);
    }

    public object SyncRoot {
      // The menu itself is the lock object, matching IsSynchronized returning false. Callers lock
      // on it when they share a menu across threads.
      get { return this; }
    }

    #endregion

    #region IEnumerable Members

    public System.Collections.IEnumerator GetEnumerator() {
      // This enumerates the live list, so adding or removing items while enumerating makes the
      // enumerator throw.
      return items.GetEnumerator();
    }

    #endregion
  }

  /// <summary>
  /// Provides data about a change of the items collection of a <see cref="MenuTemplate"/>.
  /// </summary>
  public class MenuTemplateChangeArgs : EventArgs {
    /// <summary>
    /// Either template may be null when Items moves to or from no submenu.
    /// </summary>
    private readonly MenuTemplate oldMenuTemplate;
    private readonly MenuTemplate newMenuTemplate;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateChangeArgs"/> class.
    /// </summary>
    /// <param name="oldMenuTemplate">Value of the <see cref="OldMenuTemplate"/> property.</param>
    /// <param name="newMenuTemplate">Value of the <see cref="NewMenuTemplate"/> property.</param>
    public MenuTemplateChangeArgs(MenuTemplate oldMenuTemplate, MenuTemplate newMenuTemplate) {
      this.oldMenuTemplate = oldMenuTemplate;
      this.newMenuTemplate = newMenuTemplate;
    }

    /// <summary>
    /// The value of the menu template before the change.
    /// </summary>
    public MenuTemplate OldMenuTemplate {
      get {
        return oldMenuTemplate;
      }
    }

    /// <summary>
    /// The menu newly assigned to the property.
    /// </summary>
    public MenuTemplate NewMenuTemplate {
      get {
        return newMenuTemplate;
      }
    }
  }

  /// <summary>
  /// Provides data about a change to the items of a <see cref="MenuTemplate"/> class.
  /// </summary>
  public class MenuTemplateItemsChangeArgs : EventArgs {
    private readonly int index;
    private readonly MenuTemplateItem item;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuTemplateItemsChangeArgs"/> class.
    /// </summary>
    /// <param name="index">Value of the <see cref="Index"/> property.</param>
    /// <param name="item">Value of the <see cref="Item"/> property.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is négative.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="item"/> is a null reference.</exception>
    public MenuTemplateItemsChangeArgs(int index, MenuTemplateItem item) {
      // Event data always carries a non-negative index and an item, which the Insert and
      // RemoveRange checks already guarantee.
      if (index < 0) {
        throw new ArgumentOutOfRangeException("index");
      }
      if (item == null) {
        throw new ArgumentNullException("item");
      }
      this.index = index;
      this.item = item;
    }

    /// <summary>
    /// The index at which the last change was made in the items.
    /// </summary>
    public int Index {
      get {
        return index;
      }
    }

    /// <summary>
    /// The last item to have changed.
    /// </summary>
    public MenuTemplateItem Item {
      get {
        return item;
      }
    }
  }
}
