/*
 * Bit flags choosing which access levels and member kinds are shown; ShowAll (0xFFFF) covers only
 * bits up to TypeConstructors, so it excludes AdvancedMembers through Structs.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems {
	[Flags]
	public enum ItemVisibilityFlags {
		Public = 0x1,
		Private = 0x2,
		Protected = 0x4,
		Internal = 0x8,
		Classes = 0x10,
		Enums = 0x20,
		Delegates = 0x40,
		Interfaces = 0x80,
		Methods = 0x100,
		Fields = 0x200,
		Properties = 0x400,
		Indexers = 0x800,
		Events = 0x1000,
		Constructors = 0x2000,
		Destructors = 0x4000,
		TypeConstructors = 0x8000,
		AdvancedMembers = 0x10000,
		NeverMembers = 0x20000,
		Operators = 0x40000,
		Structs = 0x80000,
		ShowAll = 0xFFFF
	}
}
