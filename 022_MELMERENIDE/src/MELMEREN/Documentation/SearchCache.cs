/*
 * Indexes the named code objects under a root namespace by simple name, so that name searches need
 * no tree walk. Build clears the index and walks namespaces, classes and enumerations recursively.
 * It adds each named object to three tables: name to set of objects, object to name, and the set
 * of distinct names. Objects that are not read-only get a Changed handler while they are cached.
 * The first Search or count query triggers Build once. Plain names are matched against the name
 * set; dotted names match the last segment and then check the parents' names from right to left.
 * Setting Searching to false ends the loops early, since they pump Windows Forms messages between
 * items.
 */
using System;
using System.Collections;

using MELMEREN.SourceCode;

namespace MELMEREN.Documentation
{
	public class SearchCache : ChangeableCodeObjectCollection
	{
		protected bool _isBuilt;
		protected bool _searchingFlag;
		protected bool _buildingFlag;

		protected IRootNamespace _root;
		/// <summary>
		/// Name to a Hashtable used as a set of the objects with that name.
		/// </summary>
		protected Hashtable _objects;
		/// <summary>
		/// Object to its cached name, which Remove needs to find the right bucket.
		/// </summary>
		protected Hashtable _objectNames;
		/// <summary>
		/// Set of distinct names that non-exact searches scan.
		/// </summary>
		protected Hashtable _localNames;

		protected SearchResultsCollection _results;
		protected string _findName;
		protected SearchOptions _options;


		public bool Searching
		{
			get { return _searchingFlag;	}
			set { _searchingFlag = value;	}
		}

		public bool Building
		{
			get { return _buildingFlag;	}
			set { _buildingFlag = value;	}
		}

		internal SearchCache(IRootNamespace root)
		{
			_root = root;

			_isBuilt = false;

			_objects = new Hashtable();
			_objectNames = new Hashtable();
			_localNames = new Hashtable();

			forceBuild = true;
		}

		public IRootNamespace RootNamespace { get { return _root; } }

		private bool forceBuild = true;

		/// <summary>
		/// Builds only on the first call, and forceBuild is cleared before Build runs.
		/// </summary>
		private void _ForceBuild()
		{
			if (forceBuild)
			{
				forceBuild = false;
				Build();
			}
		}

		public int ObjectsCount
		{
			get
			{
				_ForceBuild();
				// Two methods named "Run" in different classes give ObjectsCount 2 and NamesCount
				// 1.
				return _objectNames.Count;
			}
		}

		public int NamesCount
		{
			get
			{
				_ForceBuild();
				return _localNames.Count;
			}
		}

		protected internal override void Clear()
		{
			// Handlers are detached before the tables are emptied, while the objects are still
			// reachable through _objectNames.
			foreach(ICodeObject obj in _objectNames.Keys)
				if (!obj.IsReadOnly)
					obj.Changed -= new ChangeEventHandler(OnObjectChanged);
			_objectNames.Clear();
			_localNames.Clear();
			_objects.Clear();
		}

		protected override bool Contains(ICodeObject codeObject)
		{
			return _objectNames.ContainsKey(codeObject);
		}

		/// <summary>
		/// Indexes one more subtree on top of the existing entries without clearing them.
		/// </summary>
		protected void Append(ICodeObject root)
		{
			_buildingFlag = true;
			try
			{
				BuildForObject(root);
			}
			finally
			{
				_buildingFlag = false;
				_isBuilt = true;
			}
		}
	
		public SearchResultsCollection Search(string findName, SearchOptions options)
		{
			_ForceBuild();

			try
			{
				_searchingFlag = true;

				_options = options;

				_findName = findName;
				_results = new SearchResultsCollection();
			
				/* Non qualified name - single name search */
				if (_findName.IndexOf('.') == -1)
				{
					_results = Search_LocalName(_findName, _options);
				}
				else /* fully qualified name - multi name search */
				{	
					/* fully qualifed name */
					string[] names = _findName.Split('.');

					_results = Search_FullName(names, _options);
				}
			}
			finally
			{
				// Reset even if a search throws.
				_searchingFlag = false;
			}
			return _results;
		}

		protected void Build()
		{
			try
			{
				// Clear runs before the flag is set, because BuildForObject throws when the flag
				// is false.
				Clear();
				_buildingFlag = true;
				BuildForObject(_root);
			}
			finally
			{
				this.Building = false;
				_isBuilt = true;
			}
		}

		protected SearchResultsCollection Search_FullName(string[] names, SearchOptions options)
		{			
			SearchResultsCollection results = new SearchResultsCollection();
			// The callback is held back while candidates are gathered, so it fires only for
			// results that pass full-name verification.
			SearchResultFoundCallbackHandler callBack = options.CallBack;
			options.CallBack = null;

			SearchResultsCollection candidates = Search_LocalName(names[names.Length - 1], options);
			
			/* Now we need to verify results against full name. */
			options.CallBack = callBack;
			for (int i=0, count=candidates.Count; i<count && Searching == true; i++)
			{
				ICodeObject codeObject = candidates[i];
				if (VerifyResult_FullName(codeObject, names, options))
				{
					results.Add(codeObject);
					if (options.CallBack != null)
						options.CallBack(this, codeObject);
				}
				System.Windows.Forms.Application.DoEvents();
			}			
			return results;
		}

		protected bool VerifyResult_FullName(ICodeObject codeObject, string[] names, SearchOptions options)
		{
			ICodeObject parent = codeObject;

			// For ["Ns","Cls","Run"] on a Run object, i=1 compares "Cls" with its parent and i=0
			// compares "Ns" with the grandparent. An empty segment accepts any named parent, and
			// ancestors beyond the first segment are not checked.
			for (int i = names.Length - 2; i > -1; i--)
			{
				if ((parent.Parent != null) && (parent.Parent is IHasName))
				{					
					string name;
					string find;

					string parentName = ((IHasName)parent.Parent).Name.Value;

					if (options.MatchCase)
					{
						find = names[i];
						name = parentName;
					}
					else
					{
						find = names[i].ToLower();
						name = parentName.ToLower();
					}

					MatchModes mode = options.MatchMode;
			
					if (VerifyResult(find, name, mode) || (find == String.Empty))
						parent = parent.Parent;
					else
						return false;
				}
				else
				{
					// An unnamed parent, or running out of parents, fails the match.
					return false;
				}
			}
			return true;			
		}

		/// <summary>
		/// Any mode other than the three named ones falls back to a substring test; an empty find
		/// string passes every mode except WholeWord against a non-empty name.
		/// </summary>
		protected bool VerifyResult(string find, string name, MatchModes match) 
		{
			switch(match)
			{
				case MatchModes.WholeWord:
					return (name.Equals(find));

				case MatchModes.StartsWith:
					return name.StartsWith(find);

				case MatchModes.EndsWith:
					return name.EndsWith(find);

				default: //MatchModes.Contains
					return (name.IndexOf(find) != -1);
			}
		}
		
		protected SearchResultsCollection Search_LocalName(string findName, SearchOptions options)
		{
			SearchResultsCollection results = new SearchResultsCollection();

			// A case-sensitive whole-word search is a single table lookup; every other mode scans
			// each distinct name.
			if ((options.MatchMode == MatchModes.WholeWord) && 
				(options.MatchCase))
			{
				Hashtable objects = (Hashtable)_objects[findName];				
				if (objects != null)
				{
					/* whole word match found */
					ProcessResults(results, objects, options.CallBack);
				}
			}
			else
			{
				string find;
				if (options.MatchCase)
					find = findName;
				else
					find = findName.ToLower();

				string name;
				foreach (string localName in _localNames.Keys)
				{
					if (Searching)				
					{
						if (options.MatchCase)
							name = localName;
						else
							name = localName.ToLower();

						if (VerifyResult(find, name, options.MatchMode))
						{
							ProcessResults(results, (Hashtable)_objects[localName], options.CallBack);
						}
					}
					else
					{
						break;
					}
					System.Windows.Forms.Application.DoEvents();
				}
			}
			return results;
		}

		/// <summary>
		/// Stops adding once Searching turns false, and the callback sees each object as it is
		/// added.
		/// </summary>
		protected void ProcessResults(SearchResultsCollection results, Hashtable ar, SearchResultFoundCallbackHandler callBack)
		{
			foreach (ICodeObject obj in ar.Keys)
			{
				if (Searching == true)
				{
					results.Add(obj);
					if (callBack != null)
						callBack(this, obj);
				}
				else
					break;
			}
		}

		protected void BuildForObject(ICodeObject codeObject)
		{
			 // Recursion aborts with an exception if the flag is cleared mid-build.
			 if (_buildingFlag)
			{
				// These kinds are indexed as leaves with no descent.
				if (codeObject is IProperTypeMember || 
					codeObject is IDelegate ||
                    codeObject is IEnumerationMember)
				{
					Add(codeObject);
				} 
				else if (codeObject is IClass)
				{		
					Add(codeObject);

					IClass codeObjectClass = (IClass)codeObject;
					
					/* Now we have to process all of the members */
					foreach (ITypeMember member in codeObjectClass.Members)
					{
						// Nested types recurse; fields, properties, methods and events are
						// indexed, and other member kinds are skipped.
						if (member is ITypeDeclaration)
						{
							BuildForObject(member);
						}
						else if (member is IField    ||
								 member is IProperty ||
								 member is IMethod   ||
                                 member is IEvent)
						{
							Add(member);
						}					
					}					
				}
				else if (codeObject is IEnumeration)
				{
					Add(codeObject);

					IEnumeration enumerationCodeObject = (IEnumeration)codeObject;
				
					/* Now we have to process all of the members */
					foreach (IEnumerationMember enumerationMember in enumerationCodeObject.Members)
					{						
						Add(enumerationMember);
					}
				}				
				else if (codeObject is INamespace)
				{	
					// The root namespace itself is not indexed, but its nested namespaces and
					// types are.
					if (!(codeObject is IRootNamespace))
						Add(codeObject);

					INamespace namespaceCodeObject = (INamespace)codeObject;
					
					/* Now we have to process all of the members */
					foreach (INamespaceMember member in namespaceCodeObject.Members)
					{
						if (member is INestedNamespace || member is ITypeDeclaration)
						{
							BuildForObject(member);
						}
					}
				}		
				else
				{
					throw new Exception("SearchCache doesn't support ICodeObject type: '" + codeObject.ToString() + "'.");
				}
			}
			else
			{
				throw new Exception("Cache building operation interupted (BuildingFlag was set to false).");
			}
		}
		
		/// <summary>
		/// Objects without a name are ignored, and an object already in its name bucket is not
		/// added or subscribed twice.
		/// </summary>
		protected override void Add(ICodeObject codeObject)
		{
			if (codeObject is IHasName)
			{
				string name = ((IHasName)codeObject).Name.Value;

				Hashtable ar;

				if (_localNames.Contains(name))
				{
					ar = (Hashtable)(_objects[name]);
				}
				else
				{
					ar = new Hashtable(1);
					
					_localNames.Add(name, true);
					_objects.Add(name, ar);
				}
				
				if (!ar.Contains(codeObject))
				{
					ar.Add(codeObject, true);
					_objectNames.Add(codeObject, name);

					if (!codeObject.IsReadOnly)
						codeObject.Changed += new ChangeEventHandler(OnObjectChanged);
				}
			}
		}

		/// <summary>
		/// Throws for an uncached object, and removes the name entirely once its last object
		/// leaves.
		/// </summary>
		protected override void Remove(ICodeObject codeObject)
		{
			if (codeObject is IHasName)
			{
				string name;

				if (_objectNames.ContainsKey(codeObject))
					name = (string)_objectNames[codeObject];
				else
					throw new ArgumentException("Specified ICodeObject is not cached yet.", "codeObject");

				Hashtable ar = (Hashtable) (_objects[name]);
						
				ar.Remove(codeObject);				
				_objectNames.Remove(codeObject);

				if (!codeObject.IsReadOnly)
					codeObject.Changed -= new ChangeEventHandler(OnObjectChanged);

				if (ar.Count == 0)
				{
					_localNames.Remove(name);
					_objects.Remove(name);
				}
			}
		}
	}
}
