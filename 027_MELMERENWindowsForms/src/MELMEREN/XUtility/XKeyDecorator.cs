using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A dictionary key made of a source object and extra data added by a derived class, such as a
	/// texture's file together with its color key. Two keys are equal when their sources are equal
	/// and <see cref="DecorateEquals"/> accepts the extra data; the hash code of the source is
	/// mixed with the extra data by <see cref="DecorateGetHashCode"/>.
	/// </summary>
	public abstract class XKeyDecorator
	{
		private readonly object source;

		protected XKeyDecorator(object source)
		{
			this.source = source;
		}

		/// <summary>
		/// The object the key is built on.
		/// </summary>
		public object Source
		{
			get { return this.source; }
		}

		/// <summary>
		/// Whether <paramref name="obj"/>, a key of the same type as this one, is equal to this key.
		/// <paramref name="sourceEquals"/> tells whether the two sources are equal.
		/// </summary>
		protected abstract bool DecorateEquals(XKeyDecorator obj, bool sourceEquals);

		/// <summary>
		/// The hash code of the key, made from <paramref name="sourceHashCode"/>, that of the source.
		/// </summary>
		protected abstract int DecorateGetHashCode(int sourceHashCode);

		/// <summary>
		/// Keys of different types are never equal, so a derived class compares only keys of its
		/// own type.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, this))
			{
				return true;
			}
			XKeyDecorator key = obj as XKeyDecorator;
			if (key == null || key.GetType() != GetType())
			{
				return false;
			}
			return DecorateEquals(key, object.Equals(this.source, key.source));
		}

		public override int GetHashCode()
		{
			return DecorateGetHashCode(this.source == null ? 0 : this.source.GetHashCode());
		}
	}
}
