/*
 * Base for the XML loaders. It wraps an XmlReader, forwards object id registration and lookup to
 * the IXmlSerializationInfo, and queues fixups. Finish runs the fixups after reading, so
 * references to objects registered later in the document can still be resolved. The text and
 * stream constructors all wrap their input through CreateTextReader.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;

namespace MELMEREN.SourceCode.UserData {
  public abstract class XmlAbstractLoader : DisposableObject, IXmlLoader, IXmlLoaderObjectManager {
    protected XmlReader reader;
    protected Queue fixups;
    protected IXmlSerializationInfo info;

    public XmlAbstractLoader(IXmlSerializationInfo info, TextReader reader)
      : this(info, CreateTextReader(reader)) {
    }

    public XmlAbstractLoader(IXmlSerializationInfo info, Stream inStream)
      : this(info, CreateTextReader(new StreamReader(inStream))) {
    }

    public XmlAbstractLoader(IXmlSerializationInfo info, Stream inStream, Encoding encoding)
      : this(info, CreateTextReader(new StreamReader(inStream, encoding))) {
    }

    public XmlAbstractLoader(IXmlSerializationInfo info, XmlReader xmlReader) {
      if (xmlReader == null) {
        throw new ArgumentNullException("xmlReader");
      }
      fixups = new Queue();
      this.info = info;
      reader = xmlReader;
    }

    static XmlReader CreateTextReader(TextReader textReader) {
      XmlTextReader xmlTextReader = new XmlTextReader(textReader);
      // With no resolver, the reader fetches no external resources such as DTDs or entities.
      xmlTextReader.XmlResolver = null;
      return xmlTextReader;
    }

    public XmlReader Reader {
      get {
        return reader;
      }
    }

    public IXmlSerializationInfo Info {
      get {
        return info;
      }
    }

    public void RegisterObject(object refObj, string refID) {
      info.RegisterObjectId(refObj, refID);
    }

    public object GetObject(string refID) {
      return info.GetObject(refID);
    }

    public void AddFixup(IXmlLoaderFixup fixup) {
      fixups.Enqueue(fixup);
    }

    public virtual void Finish() {
      // Fixups run in the order they were added. The count is checked on each pass, so a fixup
      // that queues another during Fix still gets run.
      while (fixups.Count > 0) {
        ((IXmlLoaderFixup)fixups.Dequeue()).Fix(this);
      }
    }

    public void Close() {
      reader.Close();
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        // Pending fixups are still applied on dispose. Nulling the queue afterwards makes a second
        // Dispose skip Finish. The reader is only released here, not closed; Close does that.
        if (fixups != null) {
          Finish();
        }

        reader = null;
        info = null;
        fixups = null;
      }
      base.Dispose(disposing);
    }
  }
}
