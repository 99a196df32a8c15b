using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;


namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Generation text - text for <see cref="GeneratorWriter"/>.
	/// </summary>
	
  
  public class GenerationText: IGeneratorWriterMacro
	{
		#region IGeneratorWriterMacro implementation
			/// <summary>
			/// Writing as a macro emits the whole tree, including the indent change and responsible
			/// object markers made by Generate.
			/// </summary>
			void IGeneratorWriterMacro.Write(GeneratorWriter writer)
			{
				Generate(writer);
			}

			/// <summary>
			/// The StringBuilder path skips indent and responsible object markers; only the raw
			/// text pieces are appended.
			/// </summary>
			void IGeneratorWriterMacro.Write(StringBuilder sb, Languages.ILanguage language)
			{
				WriteImpl(sb, language);
			}
		#endregion
		
    #region  private fields 
      private object responsibleObject;
      private int indent;
      /// <summary>
      /// Each item is a string, a nested GenerationText or an IGeneratorWriterMacro; Generate and
      /// WriteImpl throw on anything else.
      /// </summary>
      private List<object> texts = new List<object>(4);
    #endregion
    
    #region ctors
      /// <summary>
      /// Initializes a new instance of the <see cref="GenerationText"/> class.
      /// </summary>
      /// <param name="responsibleObject">The responsible object.</param>
      /// <param name="indent">The indent.</param>
      /// <param name="texts">The texts.</param>
      /// <remarks>Elements of <paramref name="texts"/> array may be either <see cref="string"/> or <see cref="GenerationText"/> or <see cref="IGeneratorWriterMacro"/> objects.</remarks>
      public GenerationText(object responsibleObject, int indent, params object[] texts)
      {
        this.responsibleObject = responsibleObject;
        this.indent = indent;
        // Add routes each element by type, so a null element becomes an error marker rather than
        // an exception, while a null array throws.
        Add(texts);                
      }
      //---------------------------
      /// <summary>
      /// Initializes a new instance of the <see cref="GenerationText"/> class.
      /// </summary>
      /// <param name="responsibleObject">The responsible object.</param>
      /// <param name="texts">The texts.</param>
      /// <remarks>Elements of <paramref name="texts"/> array may be either <see cref="string"/> or <see cref="GenerationText"/> or  <see cref="IGeneratorWriterMacro"/> objects.</remarks>
      public GenerationText(object responsibleObject, params object[] texts) : this(responsibleObject, 0, texts) { }
      //---------------------------
      /// <summary>
      /// Initializes a new instance of the <see cref="GenerationText"/> class.
      /// </summary>
      public GenerationText(): this(null, 0, new object[0]){}
    #endregion
      
		//----------------------
		#region Indexer
		/// <summary>
		/// Gets items by index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>Item.</returns>
		public object this[int index]
		{
			get { return this.texts[index]; }
		}
		#endregion
		//----------------------
		#region Clear
		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			this.texts.Clear();
		}
		#endregion
		//----------------------
		#region ToString
		/// <summary>
		/// For debugging purposes only!
		/// </summary>
		/// <returns>String repres.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// The output depends on the current global language, so the same tree can print
			// differently after that language changes.
			WriteImpl(sb, Languages.LanguageManager.CurrentLanguage);
			return sb.ToString();
		}
		#endregion
		//----------------------
		#region IsEmpty
	  /// <summary>
	  /// Determines whether this instance is empty.
	  /// </summary>
	  /// <value>
	  /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
	  /// </value>
		public bool IsEmpty { get { return this.texts.Count == 0; } }
		#endregion
		//----------------------
		#region Insert
			/// <summary>
			/// Inserts the specified text nodes at the beginning of expanded text.
			/// </summary>
			/// <param name="texts">The text to insert.</param>
			public void Insert(params object[] texts)
			{
				Insert(0, texts);
			}
      //---------------------------
			/// <summary>
			/// Inserts the specified text nodes at given position to expanded text. 
			/// </summary>
			/// <param name="index">The index to insert new texts at.</param>
			/// <param name="texts">The texts to insert.</param>
			public void Insert(int index, params object[] texts)
			{
				if(texts == null)
					throw new ArgumentNullException("texts");
				
				// Incrementing index keeps the inserted items in their given order; Insert(0, "a",
				// "b") puts "a" before "b".
				foreach(object text in texts)
					Insert(index++, text);
			}
			//-----------------------
			/// <summary>
			/// Inserts text at the specified position to expanded text.
			/// </summary>
			/// <param name="index">The index to insert text at.</param>
			/// <param name="text">The text to insert.</param>
			/// <remarks><paramref name="text"/> object may be either <see cref="string"/> or <see cref="GenerationText"/> or <see cref="IGeneratorWriterMacro"/>.</remarks>
			public void Insert(int index, object text)
			{
				// A null item does not throw; it becomes the text "#error" on its own line, so the
				// gap stays visible in the generated output.
				if(text == null)
				{
					Insert(index, GeneratorWriter.NLIfNotYet, "#error", GeneratorWriter.NL);
					return;
				}
				
				if(text is string) { Insert(index, (string)text); return; }
				if(text is GenerationText) { Insert(index, (GenerationText)text); return; } 
        if(text is IGeneratorWriterMacro) { Insert(index, (IGeneratorWriterMacro)text); return; } 
       
        // Any type other than the three accepted ones is rejected here, so the list never holds
        // anything Generate cannot write.
        throw new InvalidOperationException(string.Format(
					CultureInfo.InvariantCulture,
					"invalid text type {0}", text.GetType().Name));
			  
    }
			//-----------------------
			/// <summary>
			/// Inserts text at the specified position to expanded text.
			/// </summary>
			/// <param name="index">The index to insert string at.</param>
			/// <param name="text">The string to insert.</param>
			public virtual void Insert(int index, string text)
			{
				// The typed overloads are virtual, and every Add ends here through Insert(Count,
				// ...), so a subclass can intercept all additions by overriding them.
				this.texts.Insert(index, text);
			}
			//-----------------------
			/// <summary>
			/// Inserts text at the specified position to expanded text.
			/// </summary>
			/// <param name="index">The index to insert generation text at.</param>
			/// <param name="text">The generation text to insert.</param>
			public virtual void Insert(int index, GenerationText text)
			{
				this.texts.Insert(index, text);
			}
		  //---------------------------
			/// <summary>
			/// Inserts text at the specified position to expanded text.
			/// </summary>
			/// <param name="index">The index to insert the macro at.</param>
			/// <param name="text">The generator writer macro.</param>
			public virtual void Insert(int index, IGeneratorWriterMacro text)
			{
				this.texts.Insert(index, text);
			}
			//-----------------------
			/// <summary>
			/// Gets count of inserted texts.
			/// </summary>
			/// <value>The count.</value>
			public virtual int Count
			{
				get { return this.texts.Count; }
			}
			//-----------------------
			/// <summary>
			/// Inserts the specified text at the beginning of expanded text.
			/// </summary>
			/// <param name="text">The text to insert.</param>
			/// <remarks><paramref name="text"/> object may be either <see cref="string"/> or <see cref="GenerationText"/> or <see cref="IGeneratorWriterMacro"/>.</remarks>
			public void Insert(object text)
			{
				Insert(0, text);
			}
			//-----------------------
			/// <summary>
			/// Inserts the specified text at the beginning of expanded text.
			/// </summary>
			/// <param name="text">The text to insert.</param>
			public void Insert(string text)
			{
				Insert(0, text);
			}
			//-----------------------
			/// <summary>
			/// Inserts the specified text at the beginning of expanded text.
			/// </summary>
			/// <param name="text">The text to insert.</param>
			public void Insert(GenerationText text)
			{
				Insert(0, text);
			}
			//-----------------------
			/// <summary>
			/// Inserts the specified text at the beginning of expanded text.
			/// </summary>
			/// <param name="text">The text to insert.</param>
			public void Insert(IGeneratorWriterMacro text)
			{
				Insert(0, text);
			}
		#endregion
		//----------------------
		#region Add
			/// <summary>
			/// Adds the specified text nodes to the end of expanded text.
			/// </summary>
			/// <param name="texts">The text nodes to add.</param>
			public void Add(params object[] texts)
			{
        #region Param check
        if(texts == null)
          throw new ArgumentNullException("texts"); 
        #endregion

        foreach(object text in texts)
					Add(text);
			}
			//-----------------------
			/// <summary>
			/// Adds the specified text to the end of expanded text.
			/// </summary>
			/// <param name="text">The text to add.</param>
			/// <remarks><paramref name="text"/> object may be either <see cref="string"/> or <see cref="GenerationText"/> or <see cref="IGeneratorWriterMacro"/>.</remarks>
			public void Add(object text)
			{
				if(text == null)
				{
					// Same null rule as Insert: an error marker on a new line is appended instead
					// of throwing.
					Add(GeneratorWriter.NLIfNotYet, "#error", GeneratorWriter.NL);
					return;
				}
				
				if(text is string) { Add((string)text); return; }
				if(text is GenerationText) { Add((GenerationText)text); return; }
        if(text is IGeneratorWriterMacro) { Add((IGeneratorWriterMacro)text); return; }
         
				throw new InvalidOperationException(string.Format(
					CultureInfo.InvariantCulture,
					"invalid text type {0}", text.GetType().Name));     
			}
			//-----------------------
			/// <summary>
			/// Adds the specified text to the end of expanded text.
			/// </summary>
			/// <param name="text">The text to add.</param>
			public void Add(string text)
			{
				Insert(Count, text);
			}
			//-----------------------
			/// <summary>
			/// Adds the specified text to the end of expanded text.
			/// </summary>
			/// <param name="text">The text to add.</param>
			public void Add(GenerationText text)
			{
				Insert(Count, text);
			}
			//-----------------------
			/// <summary>
			/// Adds the specified text to the end of expanded text.
			/// </summary>
			/// <param name="text">The text to add.</param>
			public void Add(IGeneratorWriterMacro text)
			{
				Insert(Count, text);
			}
		#endregion
		//----------------------
		#region Expand
			/// <summary>
			/// Expands all inserted <see cref="GenerationText"/>s.
			/// </summary>
			/// <param name="gt">New generation text with inserted and expanded strings.</param>
			public void Expand(GenerationText gt)
			{
        #region param check
        if(gt == null)
          throw new ArgumentNullException("gt"); 
        #endregion
			  
				// Nested texts are flattened recursively into gt, so their indent and responsible
				// object are not carried over; only leaf items are copied.
				for(int i = 0, count = texts.Count; i < count; i++)
				{
					object obj = texts[i];
					if(obj is GenerationText)
						((GenerationText)obj).Expand(gt);
					else
						gt.Add(obj);
				}
			}
		#endregion
		//----------------------
		#region Generate
		/// <summary>
		/// Writes generation text to the source code writer.
		/// </summary>
		/// <param name="writer">Source code writer.</param>
		public virtual void Generate(GeneratorWriter writer)
		{
      #region Param check
      if(writer == null)
				throw new ArgumentNullException("writer");
      #endregion

			// An empty text returns before BeginObject, so it produces no object markers in the
			// writer.
			if(texts.Count == 0)
				return;
			
			if(responsibleObject != null)
				writer.BeginObject(responsibleObject);
			
			// The indent is relative: a child with indent 1 inside a parent with indent 2 writes
			// at the writer's starting indent plus 3.
			writer.Indent += indent;
			try
			{							
				for(int i = 0, count = texts.Count; i < count; i++)
				{
					object obj = texts[i];

					if(obj is string)
						writer.Write((string)obj);
					else if(obj is GenerationText)
						((GenerationText)obj).Generate(writer);
					else if(obj is IGeneratorWriterMacro)
						writer.Write((IGeneratorWriterMacro)obj);
					else
						throw new InvalidOperationException();
				}
			}
			finally
			{
			  // Restoring in finally keeps the writer's indent and object nesting balanced even
			  // when a nested write throws.
			  writer.Indent -= indent;
				if(responsibleObject != null)
					writer.EndObject();
			}
		}
		#endregion
		//-----------------------
		#region Generate(StringBuilder, ILanguage)
		/// <summary>
		/// Appends the generated strings to <see cref="StringBuilder"/>.
		/// </summary>
		/// <param name="destSb">The destination string builder.</param>
		/// <param name="language">The target language.</param>
		public void Generate(StringBuilder destSb, Languages.ILanguage language)
		{
			#region param check
			if(destSb == null)
				throw new ArgumentNullException("destSb"); 
			#endregion

			WriteImpl(destSb, language);
		}
		#endregion
		//----------------------
		#region Get locations
			/// <summary>
			/// Gets collection of responsible objects.
			/// </summary>
			/// <returns>Collection of responsible objects of this text and its nested texts.</returns>
			public IEnumerable GetResponsibleObjects()
			{
				List<object> res = new List<object>(4);
				AddResponsibleObjects(res);
				return res;
			}
			//-------------------------
			/// <summary>
			/// Gets collection of responsible objects.
			/// </summary>
			/// <param name="result">The list to add responsible objects of this text and its nested texts to.</param>
			public void GetResponsibleObjects(List<object> result)
			{
				AddResponsibleObjects(result);
			}
			//--------------------
			private void AddResponsibleObjects(List<object> dest)
			{
				// Objects are listed depth first, parent before children; an object used by
				// several texts appears more than once.
				if(responsibleObject != null)
					dest.Add(responsibleObject);
				for(int i = 0, count = texts.Count; i < count; i++)
				{
					// Macros are not searched, so responsible objects held inside them are not
					// collected.
					GenerationText it = texts[i] as GenerationText;
					if(it != null)
						it.AddResponsibleObjects(dest);
				}
			}
		#endregion
      //-----------------------
		#region WriteImpl
		private void WriteImpl(StringBuilder sb, Languages.ILanguage language)
		{
			// No indent is applied here, unlike Generate.
			for(int i = 0, count = texts.Count; i < count; i++)
			{
				object obj = texts[i];

				if(obj is string)
					sb.Append((string)obj);
				else if(obj is GenerationText)
					((GenerationText)obj).WriteImpl(sb, language);
				else if(obj is IGeneratorWriterMacro)
					((IGeneratorWriterMacro)obj).Write(sb, language);
				else
					throw new InvalidOperationException();
			}
		}
		#endregion
  }
}
