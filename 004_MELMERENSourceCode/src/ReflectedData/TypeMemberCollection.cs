/*
 * Holds a class's members in insertion order. Alongside, it keeps a map from each member's
 * completion name to every member with that name, so overloads share one list. Adding through the
 * typed Add also gives the member a code-completion location inside the owning type, built from
 * the type's region start plus a running coordinate stored on the type. The interface's Add and
 * Remove throw a read-only exception.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.SourceCode.ReflectedData {
    public class TypeMemberCollection : DataObjectCollection<Class>, ITypeMemberCollection, IChangeReportingCollection {
        public TypeMemberCollection(Class owner)
            : base(owner) {
            this.nameMap = new Dictionary<string, List<TypeMember>>();
        }

        // there's no way to define a type-safe indexer to make it work for
        // both interface and implementation independently

        ITypeMember ITypeMemberCollection.this[int index] {
            get {
                return (ITypeMember)GetAt(index);
            }
        }

        public TypeMember this[int index] {
            get {
                return (TypeMember)GetAt(index);
            }
        }

        int ITypeMemberCollection.Add(ITypeMember value) {
            throw BuildReadOnlyException();
        }

        void ITypeMemberCollection.Remove(ITypeMember value) {
            throw BuildReadOnlyException();
        }

        bool ITypeMemberCollection.Contains(ITypeMember value) {
            return InnerList.Contains(value);
        }

        public void CopyTo(ITypeMember[] array, int index) {
            InnerList.CopyTo(array, index);
        }

        private readonly Dictionary<string, List<TypeMember>> nameMap;

        public int Add(TypeMember value) {
            string name = ((MELMEREN.CodeCompletion.ICodeCompletionObject)value).Name;
            List<TypeMember> list;
            if(!nameMap.TryGetValue(name, out list))
                nameMap.Add(name, list = new List<TypeMember>());
            list.Add(value);

            Class type = this.parent;

            MELMEREN.CodeCompletion.TextLocation start = type.location.Region.Start;
            MELMEREN.CodeCompletion.ICompilationUnitSegment compilationUnitSegment = type.location.CompilationUnitSegment;

            // The member's location is built from the type's region start and the running
            // coordinates, which are passed by ref.
            value.UpdateCodeCompletionLocation(compilationUnitSegment, start, ref type.membersCCLocationCoords);

            // Advances the running coordinate so the next member gets a distinct position. If
            // Character overflows, for example from int.MaxValue to int.MinValue under unchecked
            // arithmetic, the position moves to the next line at character 0.
            if(++type.membersCCLocationCoords.Character < 0)
                type.membersCCLocationCoords = new TextCoordinates(type.membersCCLocationCoords.Line + 1, 0);

            return InnerList.Add(value);
        }

        internal List<TypeMember> GetMembersByName(string name) {
            List<TypeMember> list;
            nameMap.TryGetValue(name, out list);
            // Returns null, not an empty list, when no member has this name.
            return list;
        }
    }
}
