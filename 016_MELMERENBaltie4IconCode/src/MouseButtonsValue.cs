/*
 * Value holder for a MouseButtonsEnum owned by a DataObject that raises a change notification when
 * set. It exposes the same value typed through Value and untyped through UntypedValue.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class MouseButtonsValue : GeneralValue
  {
    protected MouseButtonsEnum val;

    protected MouseButtonsValue(XmlLoaderInfo info)
      : base(info)
    {
    }

    /// <summary>
    /// Starts at MouseButtonsEnum.None.
    /// </summary>
    public MouseButtonsValue(DataObject owner)
      : this(owner, MouseButtonsEnum.None)
    {
    }

    public MouseButtonsValue(DataObject owner, MouseButtonsEnum button)
      : base(owner)
    {
      // The field is set directly, so construction never raises a change notification.
      this.val = button;
    }

    public override object UntypedValue
    {
      get
      {
        return this.Value;
      }
      set
      {
        // Routed through Value, so untyped writes get the same change check and event.
        this.Value = (MouseButtonsEnum)value;
      }
    }

    public override Type ValueType
    {
      get
      {
        return typeof(MouseButtonsEnum);
      }
    }
    
    public MouseButtonsEnum Value
    {
      get
      {
        return this.val;
      }
      set
      {
        // Assigning the current value again does nothing and raises no OnChanged.
        if(value != this.val)
        {
          this.val = value;
          this.OnChanged(new ChangeEventArgs(this));
        }
      }
    }
  }
}
