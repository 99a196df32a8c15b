/*
 * A typed list of IReference items belonging to a Project, built on DataObjectCollection. The
 * typed members forward to the inner List, and OnValidate rejects anything that is not an
 * IReference. EmptyInstance supplies one ownerless collection that is built lazily and then
 * cached.
 */
using System;
using System.ComponentModel;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.SourceCode.UserData
{
	public class ReferenceCollection: 
		DataObject.DataObjectCollection, IReferenceCollection
	{
		private static IReferenceCollection emptyInstance = null;

		public ReferenceCollection(SourceCode.Project.Project owner): base(owner) {}

		public void CopyTo(IReference[] array, int index) {
			List.CopyTo(array, index);
		}

		IReference IReferenceCollection.this[int index] {
			get {
				// Items admitted through OnValidate are IReference instances, so this cast holds
				// for them.
				return (IReference)GetAt(index);
			}
		}

		public int Add(IReference value) {
			return List.Add(value);
		}

		public bool Contains(IReference value) {
			return List.Contains(value);
		}

		public int IndexOf(IReference value) {
			return List.IndexOf(value);
		}

		public void Insert(int index, IReference value) {
			List.Insert(index, value);
		}

		public void Remove(IReference value) {
			List.Remove(value);
		}

		protected override void LinkAction(DataObject value) {
			base.LinkAction (value);
		}

		protected override void UnlinkAction(DataObject value) {
			base.UnlinkAction (value);
		}

		protected override void OnValidate(object value) {
			if(!(value is IReference)) {
				// A wrong item type is reported as ArgumentOutOfRangeException, which callers
				// catching ArgumentException also catch.
				throw new ArgumentOutOfRangeException("value", "Constructor expected.");
			}
			base.OnValidate(value);
		}

		public static IReferenceCollection EmptyInstance {
			get {
				// Created on first read with a null owner, then returned on every later call, so
				// all callers share this one object.
				if(emptyInstance == null) {
					emptyInstance = new ReferenceCollection(null);
				}
				return emptyInstance;
			}
		}
	}
}
