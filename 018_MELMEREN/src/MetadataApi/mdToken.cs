/*
 * Wraps a 32-bit metadata token whose high byte is the table type and whose low 24 bits are the
 * row id. It can be built from a raw value, from a type alone (giving row id 0), or from a type
 * plus a row id. Accessors split the token back apart, and equality, hashing and formatting all
 * work on the raw value.
 */
using System;
using System.Globalization;

namespace MELMEREN.MetadataApi
{
	#region Based on corhdr.h
	[CLSCompliant(false)]
	public struct mdToken
	{
		/// <summary>
		/// Nil is all zeros, while the typed nil tokens below carry a table type with row id 0;
		/// IsNil holds for each, but == compares the full value, type included.
		/// </summary>
		static public readonly mdToken Nil = new mdToken(0u);

		static public readonly mdToken mdModuleNil = new mdToken(CorTokenType.mdtModule);
		static public readonly mdToken mdTypeRefNil = new mdToken(CorTokenType.mdtTypeRef);
		static public readonly mdToken mdTypeDefNil = new mdToken(CorTokenType.mdtTypeDef);
		static public readonly mdToken mdFieldDefNil = new mdToken(CorTokenType.mdtFieldDef);
		static public readonly mdToken mdMethodDefNil = new mdToken(CorTokenType.mdtMethodDef);
		static public readonly mdToken mdParamDefNil = new mdToken(CorTokenType.mdtParamDef);
		static public readonly mdToken mdInterfaceImplNil = new mdToken(CorTokenType.mdtInterfaceImpl);
		static public readonly mdToken mdMemberRefNil = new mdToken(CorTokenType.mdtMemberRef);
		static public readonly mdToken mdCustomAttributeNil = new mdToken(CorTokenType.mdtCustomAttribute);
		static public readonly mdToken mdPermissionNil = new mdToken(CorTokenType.mdtPermission);
		static public readonly mdToken mdSignatureNil = new mdToken(CorTokenType.mdtSignature);
		static public readonly mdToken mdEventNil = new mdToken(CorTokenType.mdtEvent);
		static public readonly mdToken mdPropertyNil = new mdToken(CorTokenType.mdtProperty);
		static public readonly mdToken mdModuleRefNil = new mdToken(CorTokenType.mdtModuleRef);
		static public readonly mdToken mdTypeSpecNil = new mdToken(CorTokenType.mdtTypeSpec);
		static public readonly mdToken mdAssemblyNil = new mdToken(CorTokenType.mdtAssembly);
		static public readonly mdToken mdAssemblyRefNil = new mdToken(CorTokenType.mdtAssemblyRef);
		static public readonly mdToken mdFileNil = new mdToken(CorTokenType.mdtFile);
		static public readonly mdToken mdExportedTypeNil = new mdToken(CorTokenType.mdtExportedType);
		static public readonly mdToken mdManifestResourceNil = new mdToken(CorTokenType.mdtManifestResource);
		static public readonly mdToken mdStringNil = new mdToken(CorTokenType.mdtString);
		static public readonly mdToken mdNameNil = new mdToken(CorTokenType.mdtName);
		static public readonly mdToken mdBaseTypeNil = new mdToken(CorTokenType.mdtBaseType);


		readonly uint token;

		static public bool operator ==(mdToken a, mdToken b)
		{
			return a.token == b.token;
		}

		static public bool operator !=(mdToken a, mdToken b)
		{
			return a.token != b.token;
		}


		public mdToken(uint token)
		{
			this.token = token;
		}

		/// <summary>
		/// The type value becomes the whole token, so when it sets only the high byte the row id is
		/// 0.
		/// </summary>
		public mdToken(CorTokenType tokenType)
		{
			this.token = (uint) tokenType;
		}

		public mdToken(CorTokenType tokenType, uint rid)
		{
			// Row ids are 24 bits. For example, 0x1000000 would spill into the type byte, so
			// anything above 0xffffff is refused.
			if (rid > 0xffffff)
				throw new ArgumentOutOfRangeException("rid");

			this.token = (uint) tokenType | rid;
		}

		public CorTokenType TokenType
		{
			get
			{
				return (CorTokenType)(token & 0xff000000);
			}
		}

		public uint RID
		{
			get
			{
				return token & 0x00ffffff;
			}
		}

		public bool IsNil
		{
			get
			{
				return (token & 0x00ffffff) == 0;
			}
		}

		/// <summary>
		/// True only when the type byte matches and the row id is non-zero, so a type-def token
		/// with row 0 fails.
		/// </summary>
		public bool IsNonNil(CorTokenType tokenType)
		{
			uint all = token;
			return ((all & 0xff000000) == (uint) tokenType) &&
				(all & 0x00ffffff) != 0;
		}

		/// <summary>
		/// Reinterprets the bits, so a token with the top bit set comes out negative.
		/// </summary>
		public int ToInt32()
		{
			return (int) token;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is mdToken))
				return false;

			return this.token == ((mdToken) obj).token;
		}

		public override int GetHashCode()
		{
			return token.GetHashCode();
		}

		public override string ToString()
		{
			// Nil tokens print the type followed by nil; other tokens append the row id as eight
			// hex digits.
			if (IsNil)
				return String.Format(CultureInfo.InvariantCulture, "{0},nil", TokenType);
			else
				return String.Format(CultureInfo.InvariantCulture, "{0},{1:X8}", TokenType, RID);
		}

	}

	#endregion
}
