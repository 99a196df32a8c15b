/*
 * Builds a browsable model of one assembly: a root namespace whose constructor records the
 * assembly's name, version and paths, lists its referenced assemblies, registers itself in
 * RootNamespaceCache, files every top-level type into the namespace tree, and then assigns
 * code-completion locations. XML documentation is handled by nested classes and loaded on demand.
 * XmlDocumentationManager finds doc files next to the assembly and in known framework folders,
 * with one file per culture. The first lookup fills each culture's member table through a
 * process-wide pool. That pool falls back to XmlDocumentationPersistantCache, which keeps parsed
 * files as binary copies under the user settings folder. XmlDocFile parses the original XML and
 * reads and writes those binary copies.
 */
#define TRACE

#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using MELMEREN.CodeCompletion;
using MELMEREN.GAC;
using MELMEREN.XUtility;

#endregion

namespace MELMEREN.SourceCode.ReflectedData
{
	/// <summary>
	/// Represents a namespace in a program unit.
	/// </summary>
	public class RootNamespace:
		Namespace,
		IAssembly,
		IRootNamespace,
		MELMEREN.CodeCompletion.ICodeCompletionObject,
		MELMEREN.CodeCompletion.IHasCodeCompletionClassification,
		MELMEREN.CodeCompletion.ICodeCompletionAttributeSet
	{
		/// <summary>
		/// Assigned as the last step of the constructor, so it is non-null once construction has
		/// finished.
		/// </summary>
		public XmlDocumentationManager DocumentationManager
		{
			get
			{
				return documentationManager;
			}
		}	

		/// <summary>
		/// Wraps a module array, converting every module through ModuleCache.GetModule when the
		/// collection is built; all other members forward to the inner ArrayList.
		/// </summary>
		private class ModuleCollection:
			IModuleCollection
		{
			public ModuleCollection(System.Reflection.Module[] modules)
			{
				arrayList=new ArrayList(4);
				foreach(System.Reflection.Module module in modules)
				{
					arrayList.Add(ModuleCache.GetModule(module));
				}
			}

			public void CopyTo(Array array,int index)
			{
				arrayList.CopyTo(array,index);
			}

			public int Count
			{
				get
				{
					return arrayList.Count;
				}
			}

			public object SyncRoot
			{
				get
				{
					return arrayList.SyncRoot;
				}
			}

			public IModule this[int index]
			{
				get
				{
					// The "as" cast yields null instead of throwing if a stored entry is not an
					// IModule.
					return arrayList[index] as IModule;
				}
			}

			public bool IsSynchronized
			{
				get
				{
					return arrayList.IsSynchronized;
				}
			}

			public IEnumerator GetEnumerator()
			{
				return arrayList.GetEnumerator();
			}

			private ArrayList arrayList;
		}

		#region Load attributes

		/// <summary>
		/// Copies only the assembly's own custom attributes (GetCustomAttributes(false)) into the
		/// target, tagged as assembly-level; a root namespace without a loaded assembly contributes
		/// none.
		/// </summary>
		protected override void DemandAttributes(object attributes)
		{
			if(assembly!=null)
			{
				LanguageEntity.CopyAttributeTo(attributes,AttributeTarget.Assembly,
					assembly.GetCustomAttributes(false));
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Name, code base, location and full name below are never null after construction; an
		/// unknown value is an empty StringValue.
		/// </summary>
		private XmlDocumentationManager documentationManager;
		private ReferenceCollection references;
		private System.Reflection.Assembly assembly;
		private System.Version version;
		private IStringValue name;
		private IStringValue codeBase;
		private IStringValue location;
		/// <summary>
		/// Built lazily by the Modules getter.
		/// </summary>
		private IModuleCollection modules;
		private IStringValue fullName;
		/// <summary>
		/// Set only when a module's GetTypes throws ReflectionTypeLoadException; if several modules
		/// fail, the last one is kept.
		/// </summary>
		private Exception loadException;

		#endregion Private members

		#region ReflectionAssembly

		/// <summary>
		/// Gets associated <see cref="System.Reflection.Assembly" /> object.
		/// </summary>
		public System.Reflection.Assembly ReflectionAssembly
		{
			get
			{
				return assembly;
			}
		}

		#endregion ReflectionAssembly

		#region Assembly

		/// <summary>
		/// Gets this instance.
		/// </summary>
		public IAssembly Assembly
		{
			get
			{
				return this;
			}
		}

		#endregion Assembly

		public override string ToString()
		{
			return Assembly.Name.Value+" ("+Assembly.Version+")";
		}

		/// <summary>
		/// Returns every type of every non-resource module, nested types included, in module order;
		/// a module whose GetTypes throws adds no types. Requires a loaded assembly, because
		/// assembly is dereferenced directly.
		/// </summary>
		public TypeDeclaration[] GetTypes()
		{
			ArrayList lt=new ArrayList();

			foreach(System.Reflection.Module module in assembly.GetModules(false))
			{
				Type[] types = null;
				try
				{
					types=module.GetTypes();
				}
				catch(Exception)
				{

				}
				if(types!=null)
				{
					for(int i=0;i<types.Length;i++)
					{
						lt.Add(TypeDeclaration.DemandTypeDeclaration(types[i]));
					}
				}
			}
			return (TypeDeclaration[])lt.ToArray(typeof(TypeDeclaration));
		}

		#region Constructor / Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="RootNamespace" /> class.
		/// </summary>
		/// <param name="assembly">Associated assembly. Can be null.</param>
		protected internal RootNamespace(System.Reflection.Assembly assembly):
			this(assembly,(assembly==null ? null : assembly.GetName()))
		{

		}
		/// <summary>
		/// One fixed region with an empty text range, returned as the code-completion location of
		/// the whole assembly, since reflected types have no source text.
		/// </summary>
		readonly ICompilationUnitSegmentRegion
			ccLocation=new DefaultCompilationUnitSegmentRegion(
				new DefaultCompilationUnitSegment(new DefaultCompilationUnit()),
				TextRegion.Empty);
		/// <summary>
		/// Initializes a new instance of the <see cref="RootNamespace" /> class.
		/// </summary>
		/// <param name="assembly">Associated assembly. Can be null.</param>
		/// <param name="assemblyName">Assembly name. Cannot be null.</param>
		protected internal RootNamespace(System.Reflection.Assembly assembly,System.Reflection.AssemblyName assemblyName):
			base(null,false)
		{
			this.assembly=assembly;

			// Without an AssemblyName every identity value falls back to empty, and the version to
			// 0.0.0.0.
			if(assemblyName==null)
			{
				version=new Version(0,0,0,0);
				this.name=new StringValue(this,String.Empty);
				this.codeBase=new StringValue(this,String.Empty);
				this.location=new StringValue(this,String.Empty);
				this.fullName=new StringValue(this,String.Empty);
			}
			else
			{
				this.name=new StringValue(this,assemblyName.Name);
				version=assemblyName.Version;
				// When only the name is known, the code base and full name come from the
				// AssemblyName and the location stays empty; when the assembly is loaded, its own
				// values are used instead.
				if(assembly==null)
				{
					this.codeBase=new StringValue(this,assemblyName.CodeBase);
					this.location=new StringValue(this,String.Empty);
					this.fullName=new StringValue(this,assemblyName.FullName);
				}
				else
				{
					this.codeBase=new StringValue(this,assembly.CodeBase);
					this.location=new StringValue(this,assembly.Location);
					this.fullName=new StringValue(this,assembly.FullName);
				}
			}

			references = new ReferenceCollection(this);

			// The cache keys are the loaded file's location (null when there is no assembly) and
			// the full name (null when there is no AssemblyName).
			string fileName=null;
			if(assembly!=null)
				fileName=assembly.Location;

			string sFullName=null;
			if(assemblyName!=null)
				sFullName=assemblyName.FullName;

			// Registration happens before references and types are filled in and before
			// documentationManager is set.
			RootNamespaceCache.CacheUp(fileName,sFullName,this);

			if(assembly!=null)
			{
				Type[] types;

				foreach(System.Reflection.AssemblyName referedAssembly in this.assembly.GetReferencedAssemblies())
				{
					references.Add(new Reference(this,referedAssembly));
				}

				// GetModules(false) skips resource modules, which hold no types.
				foreach(System.Reflection.Module module in assembly.GetModules(false))
				{
					types=null;
					try
					{
						types=module.GetTypes();
					}
					catch(System.Reflection.ReflectionTypeLoadException e)
					{
						types=e.Types;
						loadException=e;
					}

					for(int i=0;i<types.Length;i++)
					{
						Type type=types[i];
						Type oDeclaringType=null;
						// Any failure reading DeclaringType leaves it null, so such a type is
						// treated as top-level instead of aborting the scan.
						try
						{
							try
							{
								oDeclaringType=type.DeclaringType;
							}
							catch(ExecutionEngineException)
							{
								oDeclaringType=null;
							}
						}
						catch(Exception)
						{}


						// Nested types are left out here; only non-null top-level types are placed
						// into the namespace tree.
						if(type!=null && oDeclaringType==null)
						{
							// The namespace is split on Type.Delimiter, for example
							// "System.Collections.Generic" becomes three segments. A type in the
							// global namespace passes an empty array. From here on fileName holds
							// the type's full name, not a path.
							string typeNamespace=type.Namespace;
							fileName=type.FullName;
							string typeName=type.Name;
							if(typeNamespace!=null)
								UpdateNamespaces(type,typeName,fileName,typeNamespace.Split(Type.Delimiter),0);
							else
								UpdateNamespaces(type,typeName,fileName,new string[]{},0);
						}
					}
				}

				//This will set the code completion locations for every object in the tree
				TextCoordinates ccSetPoint=TextCoordinates.Zero;
				// Runs only after the whole tree has been built, so every namespace and type added
				// above receives a location.
				UpdateCodeCompletionLocations(
					new DefaultCompilationUnitSegment(new DefaultCompilationUnit()),
					ref ccSetPoint);

				// These Trace calls are kept in the build because TRACE is defined at the top of
				// the file.
				if(loadException!=null)
				{
					Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"Cannot enumerate types for {0}",assembly.FullName));
					Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,"  Exception: {0}",loadException.ToString()));
				}
			}

			// The manager's constructor only schedules the documentation search; the files are
			// searched for on the first lookup or Add.
			documentationManager=new XmlDocumentationManager(this);

		}
		#region XmlDocumentationManagers

		#region  XmlDocumentationPersistantCache

		/// <summary>
		/// Holds one process-wide list of XmlDocFile entries, each mirrored by a
		/// "&lt;Guid&gt;.bxml" file in the user settings folder. Every access locks the list.
		/// </summary>
		public class XmlDocumentationPersistantCache
		{
			private static ArrayList list;

			static XmlDocumentationPersistantCache()
			{
				// Fills the list on first use of the class.
				RefreshCacheState();
			}

			private static string DirectoryCache
			{
				get
				{
					return System.IO.Path.Combine(XFilePathUtility.GetUserSettingsPath(),"XmlDocumentationCache");
				}
			}

			/// <summary>
			/// Replaces the list with the header of every file in the cache folder. Only headers
			/// are read, so each entry's Hashtable stays null until it is first requested. A file
			/// that fails with an IOException, including a marker mismatch, is reported and
			/// skipped. A missing folder gives an empty list.
			/// </summary>
			public static void RefreshCacheState()
			{
				lock(typeof(XmlDocumentationPersistantCache))
				{
					list=new ArrayList();
					lock(list)
					{
						try
						{
							if(System.IO.Directory.Exists(DirectoryCache))
							{
								foreach(string s in System.IO.Directory.GetFiles(DirectoryCache))
								{
									try
									{
										list.Add(XmlDocFile.LoadFromBinaryCache(s,true));
									}
									catch(System.IO.IOException e)
									{
										ErrorReportingLogger.ReportNonfatalException(e);
									}
								}
							}
						}
						catch(System.IO.IOException e)
						{
							ErrorReportingLogger.ReportNonfatalException(e);
						}
					}
				}
			}


			public static void SaveCacheState()
			{

			}


			/// <summary>
			/// Finds the entry whose FileName matches the path exactly (an ordinal, case-sensitive
			/// comparison). If the original is unchanged and the table is not loaded, it loads the
			/// body from the binary copy and returns at once. If that load fails, or the original
			/// has changed, it reparses the original into the same entry, which keeps its Guid. A
			/// path with no matching entry is parsed into a new entry with a fresh Guid. The
			/// cultureInfo argument is used only for that new entry.
			/// </summary>
			public static System.Collections.Hashtable RetrieveDocumentationFile(string fileName,System.Globalization.CultureInfo cultureInfo)
			{
				if(fileName==null)
					throw new ArgumentNullException("fileName");

				XmlDocFile file;

				lock(list)
				{
					file=null;
					foreach(XmlDocFile f in list)
					{
						if(f.FileName==fileName)
						{
							if(f.IsCacheValid)
							{
								if(f.Hashtable==null)
								{
									try
									{
										f.LoadContentFromBinary(System.IO.Path.Combine(DirectoryCache,f.Guid+".bxml"),false);
										return f.Hashtable;
									}
									catch(System.IO.IOException x)
									{
										ErrorReportingLogger.ReportNonfatalException(x);
										f.LoadFromOriginal(fileName);
										file=f;
										break;
									}
								}
							}
							else
							{
								f.LoadFromOriginal(fileName);
								file=f;
								break;
							}
						}
					}
					if(file==null)
					{
						list.Add(file=XmlDocFile.LoadFromOriginal(fileName,cultureInfo));
					}

					// Writes the freshly parsed table to the binary cache. A failed write is only
					// reported, and the table is still returned.
					string xmlCache=System.IO.Path.Combine(DirectoryCache,file.Guid+".bxml");

					try
					{
						file.SaveToBinaryCache(xmlCache);
					}
					catch(System.IO.IOException e)
					{
						ErrorReportingLogger.ReportNonfatalException(e);
					}
	
					return file.Hashtable;
				}
			}

			/// <summary>
			/// Empties only the in-memory list; the binary files remain on disk and are read again
			/// by the next RefreshCacheState.
			/// </summary>
			public static void ClearCacheState()
			{
				lock(list)
				{
					list.Clear();
				}
			}
		}

		#endregion

		#region XmlDocFile

		/// <summary>
		/// One documentation file: its path, its culture, its member-name-to-text table, the size
		/// and UTC write time it had when parsed, and the Guid that names its binary copy. The
		/// binary layout is four marker bytes, then the path, the culture LCID, the write-time
		/// ticks, the length, the entry count, and then each key and value as strings.
		/// SaveToBinaryCache and LoadContentFromBinary must keep this order exactly the same.
		/// </summary>
		public sealed class XmlDocFile
		{
			/// <summary>
			/// Written first by SaveToBinaryCache and checked first on load; if any of them
			/// differs, loading throws an IOException.
			/// </summary>
			private const byte markerByte1=0x19;
			private const byte markerByte2=0x1a;
			private const byte markerByte3=0x1b;
			private const byte markerByte4=0x1c;

			public string FileName;
			public System.Globalization.CultureInfo CultureInfo;
			public Hashtable Hashtable;
			public DateTime LastWriteTimeUtc;
			public long Length;
			public string Guid;

			/// <summary>
			/// Compares the file on disk with the saved snapshot. For example, an original that
			/// grew from 1000 to 1200 bytes makes this false and forces a reparse. A missing
			/// original counts as valid, so the cached text keeps being served.
			/// </summary>
			public bool IsCacheValid
			{
				get
				{
					System.IO.FileInfo fi=new System.IO.FileInfo(FileName);
					if(!fi.Exists)
						return true;
					return (fi.LastWriteTimeUtc==LastWriteTimeUtc && fi.Length==Length);
				}
			}
			/// <summary>
			/// Used only by LoadFromBinaryCache, which fills every field from the cache file.
			/// </summary>
			private XmlDocFile()
			{
			}

			/// <summary>
			/// A new entry gets a fresh Guid, and therefore a new cache file name, and records the
			/// file's current size and time at once.
			/// </summary>
			public XmlDocFile(string fileName,System.Globalization.CultureInfo cultureInfo)
			{
				FileName=fileName;
				CultureInfo=cultureInfo;
				Guid=System.Guid.NewGuid().ToString();
				UpdateLengthAndLastWriteTime();
			}



			/// <summary>
			/// Creates the target folder if needed and truncates any existing file. CultureInfo and
			/// Hashtable must be set, and every key and value must be a string because of the
			/// casts. BinaryWriter writes each string with a length prefix, which ReadString relies
			/// on.
			/// </summary>
			public void SaveToBinaryCache(string fileName)
			{
				if(fileName==null)
					throw new System.ArgumentNullException("fileName");
				
				string directory=System.IO.Path.GetDirectoryName(fileName);

				if(!System.IO.Directory.Exists(directory))
				{
					System.IO.Directory.CreateDirectory(directory);
				}

				using(System.IO.FileStream fs=new System.IO.FileStream(fileName,System.IO.FileMode.Create,System.IO.FileAccess.Write))
				{
					System.IO.BinaryWriter writer=new System.IO.BinaryWriter(fs,System.Text.Encoding.UTF8);
					writer.Write(markerByte1);
					writer.Write(markerByte2);
					writer.Write(markerByte3);
					writer.Write(markerByte4);
					WriteString(writer,FileName);
					// The culture is stored as its LCID and rebuilt with new CultureInfo(int) on
					// load.
					WriteInt32(writer,CultureInfo.LCID);
					// Storing ticks lets the loaded DateTime compare equal in IsCacheValid,
					// because DateTime equality looks only at ticks.
					WriteInt64(writer,LastWriteTimeUtc.Ticks);
					WriteInt64(writer,Length);
					WriteInt32(writer,Hashtable.Count);
					
					foreach(DictionaryEntry de in Hashtable)
					{
						WriteString(writer,(string)de.Key);
						WriteString(writer,(string)de.Value);
					}
					writer.Close();
				}
			}

			private void WriteString(System.IO.BinaryWriter writer,string value)
			{
				writer.Write(value);
			}

			private void WriteInt64(System.IO.BinaryWriter writer,long value)
			{
				writer.Write(value);
			}

			private void WriteInt32(System.IO.BinaryWriter writer,int value)
			{
				writer.Write(value);
			}



	
			/// <summary>
			/// A missing file is recorded as DateTime.MinValue and length 0.
			/// </summary>
			public void UpdateLengthAndLastWriteTime()
			{
				if(System.IO.File.Exists(FileName))
				{
					LastWriteTimeUtc=System.IO.File.GetLastWriteTimeUtc(FileName);
					Length=new System.IO.FileInfo(FileName).Length;
				}
				else
				{
					LastWriteTimeUtc=System.DateTime.MinValue;
					Length=0;
				}
			}

			/// <summary>
			/// After end of file has been seen it returns '\0' without reading again. The read that
			/// hits the end sets the flag and returns (char)-1, so callers must check the flag
			/// after each call.
			/// </summary>
			private static char ReadNext(System.IO.StreamReader reader,ref bool readerIsEOF)
			{
				if(readerIsEOF)
					return '\0';
				int read=reader.Read();
				readerIsEOF=(read==-1);
				return (char)read;
			}

			public static XmlDocFile LoadFromOriginal(string xmlDocFile, System.Globalization.CultureInfo cultureInfo)
			{
				XmlDocFile file=new XmlDocFile(xmlDocFile,cultureInfo);
				file.LoadFromOriginal(xmlDocFile);
				return file;
			}

			/// <summary>
			/// Parses by hand, without an XML parser. State 0 looks for "&lt;member ", state 1 for
			/// name=", state 2 collects the name up to the closing quote, and state 3 collects the
			/// raw inner text up to "&lt;/member&gt;" and stores it under that name. Nested tags
			/// stay in the text as they are, and entities are not decoded. Opening the file throws
			/// if it does not exist; otherwise the table is reset and the size and time snapshot is
			/// refreshed before parsing.
			/// </summary>
			public void LoadFromOriginal(string xmlDocFile)
			{
				if(xmlDocFile==null)
					throw new ArgumentNullException("xmlDocFile");

				using(System.IO.FileStream fs=new System.IO.FileStream(xmlDocFile,System.IO.FileMode.Open,System.IO.FileAccess.Read))
				{
					FileName=xmlDocFile;

					Hashtable=new Hashtable();
					UpdateLengthAndLastWriteTime();

					using(System.IO.BufferedStream bs=new System.IO.BufferedStream(fs))
					{
						System.IO.StreamReader sr=new System.IO.StreamReader(bs);
						int nBufferSize=16384;
						// One buffer serves both the name and the text. It starts at 16384
						// characters and doubles whenever it is full.
						char[] data=new char[nBufferSize];

						int index=0;
						int iState=0;
						bool eof=false;
						string value=null;

						int stateZeroCompareLength="<member ".Length;
						int stateThreeCompareLength="</member>".Length;
						int stateOneCompareLength="name=\"".Length;

						// Starting as true drops leading spaces, and each later run of spaces
						// shrinks to one, so "a   b" is stored as "a b". This applies only to
						// characters read here, not to those read through ReadNext during tag
						// matching, and not to tabs or newlines.
						bool previousFoundWhitespace=true;
						while(!eof)
						{
							int readInt=sr.Read();
							if(readInt==' ')
							{
								if(previousFoundWhitespace)
									continue;
								else
									previousFoundWhitespace=true;
							}
							else
								previousFoundWhitespace=false;

							char c=(char)readInt;
							eof=(readInt==-1);
							if(eof) //if eof we break immediately
								break;
							switch(iState)
							{
								case 0: //waiting for "<member "
						
									// The remaining characters are compared through ReadNext, and
									// the first mismatching character is consumed without being
									// rescanned. The trailing space in the pattern stops the
									// "<members>" wrapper from matching, because its eighth
									// character is 's'.
									if(c=='<')
									{
										int stateZeroCompareIndex=0;
										while(stateZeroCompareIndex<stateZeroCompareLength)
										{
											if(c!="<member "[stateZeroCompareIndex])
												break;
											if(++stateZeroCompareIndex<stateZeroCompareLength)
											{
												c=ReadNext(sr,ref eof);
											}
											if(eof)
											{
												break;
											}
										}

										if(stateZeroCompareIndex==stateZeroCompareLength)
											iState=1;
									}
									break;
								case 1: //waiting for "name=\""

									// Characters before "name=" are skipped one at a time, so
									// other attributes in front of it are ignored.
									if(c=='n')
									{
										int stateOneCompareIndex=0;
										while(stateOneCompareIndex<stateOneCompareLength)
										{
											if(c!="name=\""[stateOneCompareIndex])
											{
												break;
											}
											if(++stateOneCompareIndex<stateOneCompareLength)
											{
												c=ReadNext(sr,ref eof);
											}
											if(eof)
											{
												break;
											}

										}

										if(stateOneCompareIndex==stateOneCompareLength)
										{
											iState=2;
											// Clears the buffer so the name starts empty.
											index=0;
										}
									}
									break;
								case 2: // reading the member name

									// The name is copied exactly, so <member name="T:Ns.Foo">
									// gives the key "T:Ns.Foo". At the closing quote, the rest of
									// the start tag up to '>' is discarded.
									if(c!='"')
									{
										if(index==nBufferSize)
										{
											char[] newData=new char[nBufferSize*2];
											Array.Copy(data,0,newData,0,nBufferSize);
											nBufferSize*=2;
											data=newData;
										}
										data[index++]=c;
									}
									else
									{
										value=new string(data,0,index);
										index=0;
										//following code makes a small loop to forget the rest of the line
										// and to detecte the first '>' that follows.
										while(true)
										{
											if(eof)
												break;
											char prev=ReadNext(sr,ref eof);
											c=prev;
											if(prev=='>')
												break;
										}
										// If the file ends before '>', the parser stays in state 2
										// and the outer loop ends, so that member is never stored.
										if(!eof)
											iState=3;

									}
									break;
														
								case 3: // reading the member text

									// A '<' starts a match against "</member>". On a mismatch, the
									// part already matched and the mismatching character are
									// written back as text. For example, in "<summary>" the '<'
									// matches, 's' fails, and "<s" goes into the buffer. The
									// buffer grows first if that write could overflow it.
									if(c=='<')
									{
										int stateThreeCompareIndex=0;
										while(stateThreeCompareIndex<stateThreeCompareLength)
										{
											if(c!="</member>"[stateThreeCompareIndex])
											{
												//avoids closing tag (this tag is considered as text)
												if(index+stateThreeCompareIndex>=nBufferSize)
												{
													char[] newData=new char[nBufferSize*2];
													Array.Copy(data,0,newData,0,nBufferSize);
													nBufferSize*=2;
													data=newData;
												}

												if(stateThreeCompareIndex!=0)
													for(int j=0;j<stateThreeCompareIndex;j++)
														data[index++]="</member>"[j];

												data[index++]=c;
												break;
											}
											else
											{
												if(++stateThreeCompareIndex<stateThreeCompareLength)
												{
													c=ReadNext(sr,ref eof);
												}
												else
												{
													string xmlDocVal=new string(data,0,index);
													// A later member with the same name overwrites the
													// earlier text.
													Hashtable[value]=xmlDocVal;
													index=0;
												}
											}
											if(eof)
											{
												break;
											}
										}

										if(stateThreeCompareIndex==stateThreeCompareLength)
											iState=0;
									}
									else
									{
										// Plain text characters are appended, and the buffer
										// doubles when it is full.
										if(index==nBufferSize)
										{
											char[] newData=new char[nBufferSize*2];
											Array.Copy(data,0,newData,0,nBufferSize);
											nBufferSize*=2;
											data=newData;
										}
										data[index++]=c;
									}
									break;
							}

						}
					}
				}
			}

			public static XmlDocFile LoadFromBinaryCache(string fileName)
			{
				return LoadFromBinaryCache(fileName,false);
			}


			/// <summary>
			/// Takes the Guid from the cache file's name, so the file name is the entry's identity.
			/// It then checks the markers and reads the header, overwriting FileName, CultureInfo
			/// and the snapshot. The table is read only when onlyHeader is false; otherwise
			/// Hashtable is left as it was. Read() returns one decoded character, which matches a
			/// marker only if the file begins with the values SaveToBinaryCache wrote.
			/// </summary>
			public void LoadContentFromBinary(string fileName,bool onlyHeader)
			{
				if(fileName==null)
					throw new ArgumentNullException("fileName");

				using(System.IO.FileStream fs=new System.IO.FileStream(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read))
				{
					using(System.IO.BufferedStream bs=new System.IO.BufferedStream(fs))
					{
						Guid=System.IO.Path.GetFileNameWithoutExtension(fileName);
						System.IO.BinaryReader reader=new System.IO.BinaryReader(bs,System.Text.Encoding.UTF8);
						
						if(reader.Read()!=markerByte1)
							throw new System.IO.IOException("File is corrupted.");

						if(reader.Read()!=markerByte2)
							throw new System.IO.IOException("File is corrupted.");

						if(reader.Read()!=markerByte3)
							throw new System.IO.IOException("File is corrupted.");

						if(reader.Read()!=markerByte4)
							throw new System.IO.IOException("File is corrupted.");

						int count=0;
						byte[] bytes=null;

						FileName=ReadString(reader,ref bytes);
						CultureInfo=new System.Globalization.CultureInfo(ReadInt32(reader));
						LastWriteTimeUtc=new System.DateTime(ReadInt64(reader));
						Length=ReadInt64(reader);

						if(!onlyHeader)
						{
							// Sizes the table from the stored count, which must equal the number
							// of pairs that follow.
							count=ReadInt32(reader);
							Hashtable=new Hashtable(count);

							for(int i=0;i<count;i++)
							{
								// C# evaluates the indexer argument before the right-hand side, so
								// the key is read before its value, matching the write order.
								Hashtable[ReadString(reader,ref bytes)]=ReadString(reader,ref bytes);
							}
						}
						reader.Close();
					}
				}
			}

			public static XmlDocFile LoadFromBinaryCache(string fileName,bool onlyHeader)
			{
				if(fileName==null)
					throw new ArgumentNullException("fileName");

				XmlDocFile file=new XmlDocFile();
				file.LoadContentFromBinary(fileName,onlyHeader);
				return file;
			}


			private static long ReadInt64(System.IO.BinaryReader reader)
			{
				return reader.ReadInt64();
			}

			private static int ReadInt32(System.IO.BinaryReader reader)
			{
				return reader.ReadInt32();
			}

			private static string ReadString(System.IO.BinaryReader reader,ref byte[] data)
			{
				return reader.ReadString();
			}
		}

		#endregion

		/// <summary>
		/// The class that manages the storing of the memberdocs. Can be assigned to multiple compilers in the same folder to optimize memory usage
		/// </summary>
		public class XmlDocumentationManager
		{
			/// <summary>
			/// Set once by the constructor; AutoLocate reads its assembly to decide where to
			/// search.
			/// </summary>
			private RootNamespace rootNamespace;
			/// <summary>
			/// Maps each CultureInfo to at most one XmlDocFile. It stays null until the first
			/// forced search.
			/// </summary>
			private Hashtable xmlFiles;

			/// <summary>
			/// AutoLocate() here only sets forceLoad, so no folder is searched until the first Add,
			/// lookup or GetRootNode.
			/// </summary>
			internal XmlDocumentationManager(RootNamespace rootNamespace)
			{
				if(rootNamespace==null)
					throw new ArgumentNullException("rootNamespace");
				this.rootNamespace=rootNamespace;
				
				AutoLocate();
			}

			/// <summary>
			/// Returns an empty array until a search has run. The order follows Hashtable
			/// enumeration.
			/// </summary>
			public string[] FileNames
			{
				get
				{
					if(xmlFiles==null)
						return new string[]{};
					string[] arr=new string[xmlFiles.Count];
					int i=0;
					foreach(XmlDocFile value in xmlFiles.Values)
					{
						arr[i++]=value.FileName;
					}
					return arr;
				}	
			}
		
			public void Add(string fileName)
			{
				if(fileName==null || fileName.Length==0)
					throw new ArgumentNullException("fileName");
				this.Add(fileName,System.Globalization.CultureInfo.InvariantCulture);
			}


			/// <summary>
			/// __DemandDocs runs first so that a pending search cannot later clear this entry. An
			/// existing entry for the culture is kept, but its path is replaced and its table is
			/// dropped, so the next lookup reloads it from the new file.
			/// </summary>
			public void Add(string fileName,System.Globalization.CultureInfo cultureInfo)
			{
				if(fileName==null || fileName.Length==0)
					throw new ArgumentNullException("fileName");

				if(cultureInfo==null)
					throw new ArgumentNullException("cultureInfo");

				lock(this)
				{
					__DemandDocs();

					XmlDocFile oFile=(XmlDocFile)xmlFiles[cultureInfo];
					if(oFile==null)
					{
						xmlFiles[cultureInfo]=new XmlDocFile(fileName,cultureInfo);
					}
					else
					{
						oFile.Hashtable=null;
						oFile.CultureInfo=cultureInfo;
						oFile.FileName=fileName;
					}
				}
			}

			#region Public & Internal FindDocs

			public string FindDocByCRef(string cref)
			{
				if(cref==null || cref.Length==0)
					throw new ArgumentNullException("cref");

				// Uses XmlDoc.Utils.CurrentUICulture, with parent-culture fallback through
				// GetRootNode.
				return this.FindDocByCRef(cref,XmlDoc.Utils.CurrentUICulture);
			}

			/// <summary>
			/// Tries the exact cref first, then variants, each tried only when it differs from the
			/// cref: ")" rewritten as ",)", "*" and "^" removed, "@" removed, and for fields a
			/// matching property. For example, "M:N.T.F(System.Int32)" is next tried as
			/// "M:N.T.F(System.Int32,)". Returns null when no table is found or nothing matches.
			/// </summary>
			public string FindDocByCRef(string cref,System.Globalization.CultureInfo cultureInfo)
			{
				if(cultureInfo==null)
					throw new ArgumentNullException("cultureInfo");

				if(cref==null || cref.Length==0)
					throw new ArgumentNullException("cref");

				lock(this)
				{
					__DemandDocs();
		
					Hashtable hashtable=GetRootNode(cultureInfo,true);
					if(hashtable!=null)
					{
		
						string value=(string)hashtable[cref];
		
						if(value!=null)
							return value;
		
						string crefClosingParenthesis=
							cref.Replace(")",",)");
		
						if(crefClosingParenthesis != cref)
						{
							value=(string)hashtable[crefClosingParenthesis];
		
							if(value != null)
								return value;
						}
		
						string crefWithReflectionCharsRemoved=
							cref.Replace("*","").Replace("^","");
		
						if(crefWithReflectionCharsRemoved != cref)
						{
							value=(string)hashtable[crefWithReflectionCharsRemoved];
		
							if(value != null)
								return value;
						}
		
						string crefWithSnippetReflectionCharsRemoved=
							cref.Replace("@","");
		
						if(crefWithSnippetReflectionCharsRemoved != cref)
						{
							value=(string)hashtable[crefWithSnippetReflectionCharsRemoved];
		
							if(value != null)
								return value;
						}
		
						// The key keeps everything up to and including the last dot, with "F:"
						// replaced by "P:". For "F:N.T.m_count" it tries "P:N.T.M_count" and then
						// "P:N.T.Count". For "F:N.T._name" it tries "P:N.T._name" and then
						// "P:N.T.Name".
						if(cref.StartsWith("F:"))
						{
							int i=cref.LastIndexOf(".");
		
							if(i>=0)
							{
								string key="P:"+cref.Substring(2,i-2+1);
								string tmpKey=char.ToUpper(cref[i+1],System.Globalization.CultureInfo.InvariantCulture)+
									(cref.Length>i+2 ? cref.Substring(i+2) : string.Empty);
								value=(string)hashtable[key+tmpKey];
								if(value!=null)
									return value;
		
								if(cref.Length>i+2 && cref[i+1]=='_')
								{
									tmpKey=char.ToUpper(cref[i+2],System.Globalization.CultureInfo.InvariantCulture)+
										(cref.Length>i+3 ? cref.Substring(i+3) : string.Empty);
									value=(string)hashtable[key+tmpKey];
									if(value!=null)
										return value;
								}

								if(cref.Length>i+3 && cref[i+1]=='m' && cref[i+2]=='_')
								{
									tmpKey=char.ToUpper(cref[i+3],System.Globalization.CultureInfo.InvariantCulture)+
										(cref.Length>i+4 ? cref.Substring(i+4) : string.Empty);
									value=(string)hashtable[key+tmpKey];
									if(value!=null)
										return value;
								}
							}
						}
					}
					return null;
				}
			}

			/// <summary>
			/// Always allows fallback to a parent culture or any registered culture.
			/// </summary>
			private Hashtable GetRootNode(System.Globalization.CultureInfo cultureInfo)
			{
				if(cultureInfo==null)
					throw new ArgumentNullException("cultureInfo");
				return GetRootNode(cultureInfo,true);
			}
			/// <summary>
			/// An exact culture match returns that file's table, loaded on first use; the result
			/// can still be null if loading failed. Without an exact match and with fallback
			/// allowed, the Parent chain is walked, so de-AT falls back to de. The walk stops once
			/// the next parent is InvariantCulture. Failing that, the first registered file that
			/// yields a table is used, in Hashtable order.
			/// </summary>
			private Hashtable GetRootNode(System.Globalization.CultureInfo cultureInfo,bool allowParentCulture)
			{
				if(cultureInfo==null)
					throw new ArgumentNullException("cultureInfo");

				lock(this)
				{
					__DemandDocs();

					XmlDocFile file=(XmlDocFile)xmlFiles[cultureInfo];
					if(file==null && !allowParentCulture)
						return null;
					if(file!=null)
					{
						Hashtable result=file.Hashtable;

						if(result==null && file.FileName!=null && file.FileName.Length>0)
							// Reload file, lookup could find same file name in cache, which could contain other text
							file.Hashtable=result=GetCachedXmlDoc(file.FileName,cultureInfo);
						return result;
					}
					else
					{
						if(allowParentCulture)
						{
							cultureInfo=cultureInfo.Parent;
							while(cultureInfo!=null)
							{
								Hashtable hashes=GetRootNode(cultureInfo,false);
								if(hashes!=null)
									return hashes;
								
								cultureInfo=cultureInfo.Parent;
								if(cultureInfo==System.Globalization.CultureInfo.InvariantCulture)
								{	
									//despite what the specification says, the ".Parent" property
									// does return  System.Globalization.CultureInfo.InvariantCulture
									// at the end of the chain.
									break;
								}
							}
							if(xmlFiles.Count>0)
							{
								foreach(XmlDocFile hashes in xmlFiles.Values)
								{
									Hashtable hashtable=GetRootNode(hashes.CultureInfo,false);
									if(hashtable!=null)
										return hashtable;
								}
							}
							return null;
						}
						else 
						{
							return null;
						}
					}
				}
			}

			private Hashtable GetRootNode(bool allowParentCulture)
			{
				// These overloads use XmlDoc.Utils.CurrentUICulture.
				return GetRootNode(XmlDoc.Utils.CurrentUICulture,allowParentCulture);
			}

			private Hashtable GetRootNode()
			{
				return GetRootNode(XmlDoc.Utils.CurrentUICulture);
			}

			/// <summary>
			/// Recursively finds "&lt;assemblyName&gt;*.xml" files that have a '.' right after the
			/// assembly name. A file directly in the folder takes its culture from the middle of
			/// its name: "Foo.de.xml" gives de, and "Foo.xml" gives the invariant culture. A file
			/// in an immediate subfolder takes the subfolder's name, so "de-DE\Foo.xml" gives
			/// de-DE. Deeper files, and names that are not valid cultures, are skipped. Any
			/// exception ends the search silently.
			/// </summary>
			private void AutoSearchDirectory(string directoryPath,string assemblyName)
			{
				int assemblyNameLength=assemblyName.Length;
				try
				{
					directoryPath=directoryPath.TrimEnd(DirectorySeparators);
					System.IO.DirectoryInfo di=new System.IO.DirectoryInfo(directoryPath);
					if(!di.Exists)
						return;

					directoryPath=di.FullName;

					System.IO.FileInfo[] fi;
					fi=di.GetFiles(assemblyName + "*.xml",System.IO.SearchOption.AllDirectories);

					foreach(System.IO.FileInfo file in fi)
					{
						string fileName=file.Name;
						if(fileName.Length>=assemblyNameLength && fileName[assemblyNameLength]=='.')
						{
							string actualDirectory=file.DirectoryName;
							string cn;
							if(actualDirectory.Length==directoryPath.Length)
							{
								// Removes the name, the dot and ".xml"; the 5 is the dot plus the
								// four characters of ".xml". For assembly "Foo" and "Foo.de.xml":
								// 10 - 3 - 5 = 2, and Substring(4, 2) is "de".
								int filenameLength=fileName.Length-assemblyNameLength-5;
								cn=filenameLength>0 ? fileName.Substring(assemblyNameLength+1,filenameLength) : string.Empty;
							}
							else
							{
								actualDirectory=actualDirectory.Substring(directoryPath.Length+1);
								if(actualDirectory.IndexOfAny(DirectorySeparators)>=0)
								{
									continue;
								}
								cn=actualDirectory;
							}
								
							System.Globalization.CultureInfo ci;
							if(cn.Length>0)
							{
								try
								{
									ci=System.Globalization.CultureInfo.CreateSpecificCulture(cn);
								}
								catch
								{
									continue;
								}
							}
							else
							{
								ci=System.Globalization.CultureInfo.InvariantCulture;
							}
                            
							// A later file for the same culture replaces the path registered
							// earlier.
							Add(file.FullName,ci);
						}
					}
					System.Globalization.CultureInfo[] cultures=System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.ReplacementCultures | System.Globalization.CultureTypes.FrameworkCultures);
					foreach(System.Globalization.CultureInfo culture in cultures)
					{
						new System.IO.FileInfo(System.IO.Path.Combine(System.IO.Path.Combine(di.FullName,culture.Name),assemblyName));
					}
				}
				catch(Exception)
				{
				}
			}

			/// <summary>
			/// Runs the deferred search at most once per scheduling.
			/// </summary>
			private void __DemandDocs()
			{
				lock(this)
				{
					if(forceLoad)
						AutoLocate(true);
				}
			}

			private bool forceLoad=false;

			public void AutoLocate()
			{
				AutoLocate(false);
			}

			/// <summary>
			/// Without force it only schedules a search. With force it clears the table and
			/// searches the assembly's own folder, then the compact framework locations, then the
			/// framework locations, so a later hit for a culture overrides an earlier one. If there
			/// is no loaded assembly, the table stays empty.
			/// </summary>
			public void AutoLocate(bool force)
			{
				lock(this)
				{
					if(!force)
					{
						forceLoad=true;
						return;
					}
					// Cleared before searching, because the search calls Add, and Add calls
					// __DemandDocs. lock(this) is reentrant, so leaving the flag set would start
					// the search again recursively.
					forceLoad=false;

					if(xmlFiles!=null)
						xmlFiles.Clear();
					else
						xmlFiles=new Hashtable();
				

					System.Reflection.Assembly assembly=rootNamespace.assembly;
					if(assembly==null)
						return;
					System.Reflection.AssemblyName ai=assembly.GetName();

					string className=ai.Name;
					string codeBase=System.IO.Path.GetDirectoryName(
						XAssemblyUtility.GetAssemblyPath(ai));
					AutoSearchDirectory(codeBase,className);

					// Each location list is locked while it is enumerated.
					lock(AssemblyLocations.InstanceCompactFramework.Locations.SyncRoot)
					{
						foreach(string location in AssemblyLocations.InstanceCompactFramework.Locations)
						{
							AutoSearchDirectory(location,className);
						}				
					}
					lock(AssemblyLocations.InstanceFramework.Locations.SyncRoot)
					{
						foreach(string location in AssemblyLocations.InstanceFramework.Locations)
						{
							AutoSearchDirectory(location,className);
						}				
					}
				}
			}	

			/// <summary>
			/// Trailing separators are trimmed with these, so the length comparison in
			/// AutoSearchDirectory treats "dir\" and "dir" the same way.
			/// </summary>
			private static char[] DirectorySeparators=new char[]{System.IO.Path.DirectorySeparatorChar,System.IO.Path.AltDirectorySeparatorChar};
			#endregion
					
			/// <summary>
			/// Static and keyed by path, so managers for different assemblies that point at the
			/// same file share one table while the pool holds it.
			/// </summary>
			private static XObjectPool<string,Hashtable> xmlDocFiles=new XObjectPool<string,Hashtable>();

			/// <summary>
			/// Checks the shared pool first and then the persistent cache. Any exception is
			/// reported and gives null, which is stored in the pool. An empty or null path returns
			/// null.
			/// </summary>
			private static Hashtable GetCachedXmlDoc(string xmlDocFile,System.Globalization.CultureInfo cultureInfo)
			{
				lock(xmlDocFiles.SyncRoot)
				{
					if(xmlDocFile!=null && xmlDocFile.Length>0)
					{
						Hashtable hashtable=xmlDocFiles[xmlDocFile];
						if(hashtable==null)
						{
							try
							{
								hashtable=XmlDocumentationPersistantCache.RetrieveDocumentationFile(xmlDocFile,cultureInfo);
							}
							catch(Exception exx)
							{
								ErrorReportingLogger.ReportNonfatalException(exx);
								hashtable=null;
							}
							xmlDocFiles[xmlDocFile]=hashtable;
						}
						return hashtable;
					}
					return null;
				}
			}

		}


		#endregion

		public Exception LoadException
		{
			get
			{
				return loadException;
			}
		}

		public IReferenceCollection References
		{
			get
			{
				return references;
			}
		}
		
		#endregion Constructor / Initialization

		#region Implemented Interfaces

   
		MELMEREN.CodeCompletion.ICodeCompletionAttributeSet
			MELMEREN.CodeCompletion.ICodeCompletionObject.Attributes
		{
			get
			{
				// Returns this object, so the two attribute-set members below answer attribute
				// queries.
				return this;
			}
		}

		#region ICodeCompletionAttributeSet Members

		IEnumerable<ICodeCompletionAttribute> ICodeCompletionAttributeSet.GetAttributes(GeneralName attributeName)
		{
			// this.Attributes resolves to the inherited Attributes member, not to the explicit
			// implementation above.
			return this.Attributes.FilterAttributes(attributeName);
		}

		bool ICodeCompletionAttributeSet.Contains(GeneralName attributeName)
		{
			return this.Attributes.IsDefined(attributeName);
		}
		#endregion

		ICountedEnumerable<CodeCompletion.ICodeCompletionReference>
			CodeCompletion.ICodeCompletionObject.References
		{
			get
			{
				// The same collection the constructor filled from GetReferencedAssemblies.
				return references;
			}
		}

		/// <summary>
		/// Gets this instance.
		/// </summary>
		public CodeCompletion.ICodeCompletionObject
			CodeCompletionRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Searches the namespaces and types of the assembly for members with a matching name.
		/// </summary>
		public ITypeMember[] FindMembers(IFindMemberParameters args)
		{
			// Delegates the search to MemberFinder, with this assembly as the starting root.
			return MemberFinder.FindMembers(this, args);
		}

		ICompilationUnitSegmentRegion CodeCompletion.ICodeCompletionObject.Location
		{
			get
			{
				// Always the same empty-range region created with the instance.
				return ccLocation;
			}
		}


		CodeCompletionClassification CodeCompletion.IHasCodeCompletionClassification.Classification
		{
			get
			{
				// The assembly root always reports no classification.
				return CodeCompletionClassification.None;
			}
		}

		#endregion Implemented Interfaces

		#region AssemblyDependancies

		/// <summary>
		/// Gets a list of the assemblies that make up the implementation of 
		/// <see cref="Assembly"/>.
		/// </summary>
		public IModuleCollection Modules
		{
			get
			{
				// Built on first access and then reused; this requires a loaded assembly, because
				// assembly is dereferenced directly.
				if(modules==null)
				{
					modules=new ModuleCollection(assembly.GetModules(false));
				}
				return modules;
			}
		}

		/// <summary>
		/// Gets the assembly's full name.  The assembly's full name includes the
		/// name, version, culture, and public key, if any.
		/// </summary>
		IStringValue IAssembly.FullName
		{
			get
			{
				return fullName;
			}
		}

		/// <summary>
		/// Gets the assembly's global assembly cache attribute value.
		/// </summary>
		IBooleanValue IAssembly. GlobalAssemblyCache
		{
			get
			{
				// Reports false when there is no loaded assembly.
				if(assembly!=null && assembly.GlobalAssemblyCache)
					return BooleanValue.TrueValue;
				return BooleanValue.FalseValue;
			}
		}

		/// <summary>
		/// Gets the location of the assembly as a URL.. CodeBase is a URL, either file://... for a 
		/// local file, or http://... for a download. If an assembly is not loaded with 
		/// the ResolveEventHandler, CodeBase is the location where the assembly was 
		/// found.
		/// </summary>
		IStringValue IAssembly.CodeBase
		{
			get
			{
				return codeBase;
			}
		}

		/// <summary>
		/// Gets the version of the assembly.
		/// </summary>
		Version IAssembly.Version
		{
			get
			{
				// Null if the AssemblyName passed to the constructor had no version.
				return version;
			}
		}

		/// <summary>
		/// Gets the location of the assembly as a file path.
		/// </summary>
		IStringValue IAssembly.Location
		{
			get
			{
				return location;
			}
		}
		#endregion AssemblyDependancies

		IStringValue IHasName.Name
		{
			get {return name;}
		}
	}



}
