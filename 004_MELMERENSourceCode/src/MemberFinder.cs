using System;
using System.Collections;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// The member search behind <see cref="IRootNamespace.FindMembers"/>: walks the namespaces and
	/// the members of every type below a namespace and collects the type members whose name
	/// matches the search parameters.
	/// </summary>
	internal sealed class MemberFinder {
		private IFindMemberParameters args;
		private ArrayList found = new ArrayList();

		private MemberFinder(IFindMemberParameters args) {
			this.args = args;
		}

		/// <summary>
		/// Searches everything below root. MemberFound is raised for each match as it is reached,
		/// and the search ends early once InterruptSearch is set.
		/// </summary>
		public static ITypeMember[] FindMembers(INamespace root, IFindMemberParameters args) {
			if (args == null)
				throw new ArgumentNullException("args");
			MemberFinder finder = new MemberFinder(args);
			finder.Search(root.Members);
			return (ITypeMember[])finder.found.ToArray(typeof(ITypeMember));
		}

		private void Search(IEnumerable members) {
			foreach (object member in members) {
				if (this.args.InterruptSearch)
					return;
				if (member is INamespace) {
					Search(((INamespace)member).Members);
				} else if (member is ITypeMember) {
					ITypeMember typeMember = (ITypeMember)member;
					if (member is IHasName && IsMatch(((IHasName)member).Name.Value)) {
						this.found.Add(typeMember);
						if (this.args.MemberFound != null)
							this.args.MemberFound(typeMember);
					}
					if (member is IClass)
						Search(((IClass)member).Members);
				}
			}
		}

		/// <summary>
		/// The low byte of MatchType is the nearness (a value, not bits); CaseSensitive is a flag.
		/// </summary>
		private bool IsMatch(string name) {
			if (name == null)
				return false;
			string wanted = this.args.Name == null ? string.Empty : this.args.Name;
			StringComparison comparison = (this.args.MatchType & FindMemberMatchType.CaseSensitive) != 0
				? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			switch (this.args.MatchType & FindMemberMatchType.MatchFlag) {
				case FindMemberMatchType.WholeWord:
					return string.Equals(name, wanted, comparison);
				case FindMemberMatchType.StartsWith:
					return name.StartsWith(wanted, comparison);
				case FindMemberMatchType.EndsWith:
					return name.EndsWith(wanted, comparison);
				default:
					return name.IndexOf(wanted, comparison) >= 0;
			}
		}
	}
}
