// GrammarTables: compiles a grammar source (.grm) into the binary table read by
// MELMEREN.Parser.Grammar.FromStream (003_MELMEREN/src/Parser/Grammar.cs): an LALR(1) parse table
// plus the DFA of the table-driven tokenizer.
//
// Symbol and rule numbers are not chosen here: they are read from the enums the parser code
// switches on, so a table always agrees with the code that consumes it.
//
// Regenerate the tables (from the repository root):
//   dotnet run --project build/GrammarTables -- 019_MELMERENCSharpParser/grammar/csharp.grm \
//       019_MELMERENCSharpParser/src/so.cs 019_MELMERENCSharpParser/src/RuleConstants.cs \
//       019_MELMERENCSharpParser/grammar/csharp.compact
//   dotnet run --project build/GrammarTables -- 016_MELMERENBaltie4IconCode/grammar/iconcode.grm \
//       016_MELMERENBaltie4IconCode/src/SymbolConstants.cs 016_MELMERENBaltie4IconCode/src/RuleConstants.cs \
//       016_MELMERENBaltie4IconCode/grammar/IconCodeParser.compact.cgt
// Both tables are embedded by build/Library/MELMEREN.csproj.
//
// Usage: GrammarTables <grammar.grm> <SymbolConstants.cs> <RuleConstants.cs> <output>
//
// Grammar source format (one item a line, '!' starts a comment line):
//   %start SYMBOL              start symbol of the table (LR state 0 accepts it followed by EOF)
//   %select KEY SYMBOL         selected LR state KEY = the state reached from state 0 over SYMBOL
//   %mark MARK RULE DOT        LR state mark MARK on every state whose items include RULE with the
//                              dot before position DOT (0: where RULE can start); a later %mark
//                              of the same state wins
//   %type SYMBOL Kind          symbol kind (NonTerminal, Terminal, Whitespace, End, CommentStart,
//                              CommentEnd, CommentLine, Error); otherwise taken from the enum
//                              comment ("<x>" nonterminal, "(EOF)", "(Error)", ...) or Terminal
//   {Set} = item + item - item character set; items are [a-z\t], {Set}, #n (char code n)
//   SYMBOL = regex             DFA definition of a terminal: 'text', [set], {Set}, #n, ( | ), * + ?
//                              earlier definitions win when two accept the same text
//   RULE : LHS ::= A B C       rule named by its RuleConstants member; empty right side allowed
// Shift/reduce conflicts are resolved as shift; reduce/reduce conflicts keep the earlier rule.
// Both are reported on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

static class Program
{
	// Symbol kinds, the byte values of MELMEREN.Parser.SymbolType.
	static readonly string[] Kinds = { "NonTerminal", "Terminal", "Whitespace", "End", "CommentStart", "CommentEnd", "CommentLine", "Error" };

	/// <summary>
	/// Lhs and Rhs hold symbol values, RuleIndex is the RuleConstants value written to the table,
	/// and Text is the source line shown in conflict reports.
	/// </summary>
	class Prod { public int Lhs; public int[] Rhs; public int RuleIndex; public string Text; }

	/// <summary>
	/// A wrong argument count exits with 2; any exception from reading, compiling or writing is
	/// printed and exits with 1.
	/// </summary>
	static int Main(string[] args)
	{
		if (args.Length != 4)
		{
			Console.Error.WriteLine("usage: GrammarTables <grammar.grm> <SymbolConstants.cs> <RuleConstants.cs> <output>");
			return 2;
		}
		try
		{
			var symbols = ReadEnum(args[1], "SymbolConstants");
			var rules = ReadEnum(args[2], "RuleConstants");
			byte[] table = new Compiler(symbols, rules).Compile(File.ReadAllLines(args[0]));
			File.WriteAllBytes(args[3], table);
			Console.WriteLine("wrote " + args[3] + " (" + table.Length + " bytes)");
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("error: " + e.Message);
			return 1;
		}
	}

	/// <summary>Reads the members of an enum: name, value and trailing comment.</summary>
	static List<(string Name, int Value, string Comment)> ReadEnum(string path, string enumName)
	{
		string text = File.ReadAllText(path);
		// The regex finds the enum's opening brace, and members are then read one per line until a
		// line starting with '}'; lines holding anything other than one member with an optional
		// value and trailing // comment are skipped.
		Match m = Regex.Match(text, @"\benum\s+" + enumName + @"\b[^{]*\{");
		if (!m.Success) throw new Exception("enum " + enumName + " not found in " + path);
		var result = new List<(string, int, string)>();
		int next = 0;
		foreach (string raw in text.Substring(m.Index + m.Length).Split('\n'))
		{
			string line = raw.Trim();
			if (line.StartsWith("}")) break;
			if (line.Length == 0 || line.StartsWith("//") || line.StartsWith("[") || line.StartsWith("#")) continue;
			Match mm = Regex.Match(line, @"^([A-Za-z_]\w*)\s*(?:=\s*(\d+))?\s*,?\s*(?://(.*))?$");
			if (!mm.Success) continue;
			// Values follow C# enum numbering: an explicit value resets the counter, otherwise
			// each member is one more than the previous, so A, B = 5, C gives 0, 5, 6.
			int value = mm.Groups[2].Success ? int.Parse(mm.Groups[2].Value) : next;
			next = value + 1;
			result.Add((mm.Groups[1].Value, value, mm.Groups[3].Success ? mm.Groups[3].Value.Trim() : ""));
		}
		return result;
	}

	class Compiler
	{
		readonly string[] symName;      // enum name per symbol index
		readonly string[] tableName;    // name written into the table
		readonly int[] kind;
		readonly Dictionary<string, int> symIndex = new Dictionary<string, int>();
		readonly Dictionary<string, int> ruleIndex = new Dictionary<string, int>();
		readonly List<Prod> prods = new List<Prod>();
		readonly Dictionary<string, HashSet<char>> sets = new Dictionary<string, HashSet<char>>();
		readonly List<(int Symbol, string Regex)> terminalDefs = new List<(int, string)>();
		readonly List<(int Key, int Symbol)> selects = new List<(int, int)>();
		readonly List<(int Mark, int Rule, int Dot)> marks = new List<(int, int, int)>();
		int start = -1;

		public Compiler(List<(string Name, int Value, string Comment)> symbols, List<(string Name, int Value, string Comment)> rules)
		{
			// Symbol values must cover 0 to n-1 exactly once: values 0, 1, 3 give n = 4 with only
			// 3 members, and values 0, 0, 1 give n = 2 with 3, and both are rejected.
			int n = symbols.Max(s => s.Value) + 1;
			if (n != symbols.Count) throw new Exception("symbol values must run from 0 without gaps");
			symName = new string[n]; tableName = new string[n]; kind = new int[n];
			foreach (var s in symbols)
			{
				symName[s.Value] = s.Name;
				symIndex[s.Name] = s.Value;
				string c = s.Comment;
				// The table name is the trailing comment if any, with one pair of surrounding
				// parentheses removed, else the enum name; "(EOF)" gives "EOF", while "<Expr>"
				// stays "<Expr>".
				string name = c.Length == 0 ? s.Name : (c.StartsWith("(") && c.EndsWith(")") ? c.Substring(1, c.Length - 2) : c);
				tableName[s.Value] = name;
				// A comment starting with '<' makes a nonterminal (0). The special names map to
				// Whitespace 2, End 3, the comment kinds 4 to 6 and Error 7, and everything else
				// is a Terminal (1). %type lines and Compile can still change the kind later.
				kind[s.Value] = c.StartsWith("<") ? 0 : name == "EOF" ? 3 : name == "Error" ? 7 : name == "Whitespace" ? 2
					: name == "Comment Start" ? 4 : name == "Comment End" ? 5 : name == "Comment Line" ? 6 : 1;
			}
			foreach (var r in rules) ruleIndex[r.Name] = r.Value;
		}

		int Sym(string name)
		{
			if (!symIndex.TryGetValue(name, out int i)) throw new Exception("unknown symbol " + name);
			return i;
		}

		public byte[] Compile(string[] lines)
		{
			// Lines are read in order, so a {Set} used inside another set definition must come
			// earlier. Terminal definitions are only parsed in BuildDfa, after all sets are known.
			// Errors get the 1-based line number prefixed.
			for (int ln = 0; ln < lines.Length; ln++)
			{
				string line = lines[ln].Trim();
				if (line.Length == 0 || line.StartsWith("!")) continue;
				try { ParseLine(line); }
				catch (Exception e) { throw new Exception("line " + (ln + 1) + ": " + e.Message); }
			}
			if (start < 0) throw new Exception("no %start");
			// Any symbol with a rule becomes a nonterminal, whatever its comment or %type said,
			// and every nonterminal used on a right side must then have at least one rule.
			foreach (Prod p in prods) kind[p.Lhs] = 0;
			foreach (Prod p in prods)
				foreach (int s in p.Rhs)
					if (kind[s] == 0 && !prods.Any(q => q.Lhs == s)) throw new Exception("nonterminal without rules: " + symName[s]);
			// Write reads kernels, gotos and actions from BuildLalr and dfa from BuildDfa, so both
			// must run first.
			BuildLalr();
			BuildDfa();
			return Write();
		}

		void ParseLine(string line)
		{
			// Words are split on any whitespace. Directives are told apart by the first word and
			// rules by ':' and '::=' in second and fourth place; any other line with '=' is a set
			// or terminal definition.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w[0] == "%start") { start = Sym(w[1]); return; }
			if (w[0] == "%select") { selects.Add((int.Parse(w[1]), Sym(w[2]))); return; }
			if (w[0] == "%mark") { marks.Add((int.Parse(w[1]), ruleIndex.TryGetValue(w[2], out int mr) ? mr : throw new Exception("unknown rule " + w[2]), int.Parse(w[3]))); return; }
			if (w[0] == "%type") { kind[Sym(w[1])] = Array.IndexOf(Kinds, w[2]); if (kind[Sym(w[1])] < 0) throw new Exception("bad kind " + w[2]); return; }
			if (w.Length >= 4 && w[1] == ":" && w[3] == "::=")
			{
				if (!ruleIndex.TryGetValue(w[0], out int ri)) throw new Exception("unknown rule " + w[0]);
				// Each RuleConstants member may head only one production, since its value is the
				// rule number in the table.
				if (prods.Any(p => p.RuleIndex == ri)) throw new Exception("rule defined twice: " + w[0]);
				prods.Add(new Prod { Lhs = Sym(w[2]), Rhs = w.Skip(4).Select(Sym).ToArray(), RuleIndex = ri, Text = line });
				return;
			}
			int eq = line.IndexOf('=');
			if (eq < 0) throw new Exception("cannot read line");
			string name = line.Substring(0, eq).Trim(), def = line.Substring(eq + 1).Trim();
			if (name.StartsWith("{")) { sets[name.Trim('{', '}')] = ParseSetExpr(def); return; }
			// Regex texts are kept as written; their list order is the priority Accepting uses
			// when two definitions accept the same text.
			terminalDefs.Add((Sym(name), def));
		}

		#region Character sets and regular expressions
		/// <summary>
		/// Items are combined left to right, with a '+' or '-' applying to the items after it until
		/// the next sign, and union as the start. For example, [a-z] - [x-z] + [z] gives a to w
		/// plus z.
		/// </summary>
		HashSet<char> ParseSetExpr(string def)
		{
			var result = new HashSet<char>();
			int i = 0; bool minus = false;
			while (i < def.Length)
			{
				char c = def[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '+') { minus = false; i++; continue; }
				if (c == '-') { minus = true; i++; continue; }
				HashSet<char> item = ParseSetItem(def, ref i);
				if (minus) result.ExceptWith(item); else result.UnionWith(item);
			}
			return result;
		}

		HashSet<char> ParseSetItem(string s, ref int i)
		{
			var r = new HashSet<char>();
			if (s[i] == '{')
			{
				// The text between the braces is the name of a set that must already be defined.
				int e = s.IndexOf('}', i);
				string n = s.Substring(i + 1, e - i - 1);
				if (!sets.TryGetValue(n, out var set)) throw new Exception("unknown set {" + n + "}");
				r.UnionWith(set); i = e + 1; return r;
			}
			if (s[i] == '#') { i++; int b = i; while (i < s.Length && char.IsDigit(s[i])) i++; r.Add((char)int.Parse(s.Substring(b, i - b))); return r; }
			if (s[i] != '[') throw new Exception("set expected at " + s.Substring(i));
			i++;
			while (s[i] != ']')
			{
				char a = SetChar(s, ref i);
				// '-' forms a range only when something other than ']' follows, so [a-] holds 'a'
				// and '-'. Ranges include both ends: [0-3] adds 0, 1, 2 and 3.
				if (s[i] == '-' && s[i + 1] != ']') { i++; char b = SetChar(s, ref i); for (char c = a; c <= b; c++) r.Add(c); }
				else r.Add(a);
			}
			i++;
			return r;
		}

		static char SetChar(string s, ref int i)
		{
			// A backslash escapes the next character: t, r, n, f and v map to control characters,
			// \x takes exactly four hex digits, and any other escaped character stands for itself,
			// such as \] or \\.
			char c = s[i++];
			if (c != '\\') return c;
			c = s[i++];
			switch (c)
			{
				case 't': return '\t';
				case 'r': return '\r';
				case 'n': return '\n';
				case 'f': return '\f';
				case 'v': return '\v';
				case 'x': { string h = s.Substring(i, 4); i += 4; return (char)Convert.ToInt32(h, 16); }
				default: return c;
			}
		}

		// Thompson NFA: edges (char or -1 for epsilon) and the terminal each final state accepts.
		readonly List<List<(int Ch, int To)>> nfa = new List<List<(int, int)>>();
		readonly Dictionary<int, int> nfaAccept = new Dictionary<int, int>(); // state -> terminalDefs index

		int NewNfa() { nfa.Add(new List<(int, int)>()); return nfa.Count - 1; }

		// Each Parse* returns (start, end) of a fragment.
		(int, int) ParseAlt(string s, ref int i)
		{
			// Several alternatives get a fresh start state with epsilon edges into each branch and
			// each branch's end joined to a fresh end; a single branch is returned unchanged.
			var alts = new List<(int, int)> { ParseSeq(s, ref i) };
			while (i < s.Length && s[i] == '|') { i++; alts.Add(ParseSeq(s, ref i)); }
			if (alts.Count == 1) return alts[0];
			int a = NewNfa(), b = NewNfa();
			foreach (var f in alts) { nfa[a].Add((-1, f.Item1)); nfa[f.Item2].Add((-1, b)); }
			return (a, b);
		}

		(int, int) ParseSeq(string s, ref int i)
		{
			// A sequence starts from an empty state and chains each atom's start to the previous
			// end by an epsilon edge; spaces between atoms are skipped, so 'a' 'b' matches the
			// same as 'a''b'.
			int a = NewNfa(), end = a;
			while (true)
			{
				while (i < s.Length && s[i] == ' ') i++;
				if (i >= s.Length || s[i] == '|' || s[i] == ')') return (a, end);
				var f = ParseAtom(s, ref i);
				while (i < s.Length && (s[i] == '*' || s[i] == '+' || s[i] == '?'))
				{
					char op = s[i++];
					// Each postfix operator wraps the fragment in two new states x and y, entering
					// through x and leaving from the fragment's end to y. '*' and '?' add x to y
					// so the fragment can be skipped, and '*' and '+' add end to start so it can
					// repeat; stacked operators such as a+? wrap again.
					int x = NewNfa(), y = NewNfa();
					nfa[x].Add((-1, f.Item1)); nfa[f.Item2].Add((-1, y));
					if (op != '+') nfa[x].Add((-1, y));
					if (op != '?') nfa[f.Item2].Add((-1, f.Item1));
					f = (x, y);
				}
				nfa[end].Add((-1, f.Item1));
				end = f.Item2;
			}
		}

		(int, int) ParseAtom(string s, ref int i)
		{
			if (s[i] == '(')
			{
				i++;
				var f = ParseAlt(s, ref i);
				if (i >= s.Length || s[i] != ')') throw new Exception("')' expected");
				i++;
				return f;
			}
			if (s[i] == '\'')
			{
				i++;
				int a = NewNfa(), cur = a;
				// A quoted literal becomes a chain of one state per character, with escapes read
				// by SetChar, so '\'' matches a single quote and '' matches the empty text.
				while (s[i] != '\'') { char c = SetChar(s, ref i); int n = NewNfa(); nfa[cur].Add((c, n)); cur = n; }
				i++;
				return (a, cur);
			}
			HashSet<char> set = ParseSetItem(s, ref i);
			int x = NewNfa(), y = NewNfa();
			// A set becomes one edge per member character between two fresh states.
			foreach (char c in set) nfa[x].Add((c, y));
			return (x, y);
		}
		#endregion

		#region DFA
		readonly List<(int Accept, List<(string Chars, int To)> Edges)> dfa = new List<(int, List<(string, int)>)>();

		void BuildDfa()
		{
			// All terminal NFAs hang under one root by epsilon edges, and each definition's end
			// state is recorded as accepting that definition's index.
			int root = NewNfa();
			for (int t = 0; t < terminalDefs.Count; t++)
			{
				int i = 0;
				string re = terminalDefs[t].Regex;
				var f = ParseAlt(re, ref i);
				if (i != re.Length) throw new Exception("cannot read definition of " + symName[terminalDefs[t].Symbol]);
				nfa[root].Add((-1, f.Item1));
				nfaAccept[f.Item2] = t;
			}
			var index = new Dictionary<string, int>();
			var work = new Queue<SortedSet<int>>();
			SortedSet<int> first = Eclose(new[] { root });
			// Subset construction: each DFA state is an epsilon-closed set of NFA states keyed by
			// its sorted members joined as a string, with state 0 the closure of the root.
			index[Key(first)] = 0; dfa.Add((Accepting(first), new List<(string, int)>())); work.Enqueue(first);
			while (work.Count > 0)
			{
				SortedSet<int> set = work.Dequeue();
				int from = index[Key(set)];
				// Moves are gathered per character and then grouped by target DFA state, so each
				// state has one edge per target holding all its characters as one sorted string.
				// For example, 'a' and 'b' both reaching state 5 give the single edge "ab" to 5.
				var moves = new SortedDictionary<char, SortedSet<int>>();
				foreach (int st in set)
					foreach (var e in nfa[st])
						if (e.Ch >= 0)
						{
							if (!moves.TryGetValue((char)e.Ch, out var to)) moves[(char)e.Ch] = to = new SortedSet<int>();
							to.Add(e.To);
						}
				var byTarget = new SortedDictionary<int, StringBuilder>();
				foreach (var mv in moves)
				{
					SortedSet<int> target = Eclose(mv.Value);
					string k = Key(target);
					if (!index.TryGetValue(k, out int ti)) { ti = dfa.Count; index[k] = ti; dfa.Add((Accepting(target), new List<(string, int)>())); work.Enqueue(target); }
					// The class markers 1, 2 and 3 must stand alone on an edge (FAEdge.Contains).
					if (mv.Key >= 1 && mv.Key <= 3) dfa[from].Edges.Add((mv.Key.ToString(), ti));
					else { if (!byTarget.TryGetValue(ti, out var sb)) byTarget[ti] = sb = new StringBuilder(); sb.Append(mv.Key); }
				}
				// The marker edges come first, followed by the grouped edges in order of target
				// state.
				foreach (var bt in byTarget) dfa[from].Edges.Add((bt.Value.ToString(), bt.Key));
			}
		}

		int Accepting(SortedSet<int> set)
		{
			// When a DFA state holds the ends of several definitions, the one defined earliest
			// wins, so a keyword listed before the identifier rule is accepted as the keyword. The
			// result is the symbol value, or -1 when nothing is accepted.
			int best = -1;
			foreach (int s in set) if (nfaAccept.TryGetValue(s, out int t) && (best < 0 || t < best)) best = t;
			return best < 0 ? -1 : terminalDefs[best].Symbol;
		}

		static string Key(SortedSet<int> s) => string.Join(",", s);

		SortedSet<int> Eclose(IEnumerable<int> states)
		{
			// Follows epsilon edges (Ch -1) from all given states, exploring each newly added
			// state once.
			var r = new SortedSet<int>(states);
			var stack = new Stack<int>(r);
			while (stack.Count > 0)
				foreach (var e in nfa[stack.Pop()])
					if (e.Ch < 0 && r.Add(e.To)) stack.Push(e.To);
			return r;
		}
		#endregion

		#region LALR(1)
		// An item is (production, dot) packed as prod * 256 + dot; production prods.Count is the
		// augmented rule S' ::= start.
		List<int[]> kernels = new List<int[]>();
		List<Dictionary<int, int>> gotos = new List<Dictionary<int, int>>();
		List<Dictionary<int, (int Kind, int Operand)>> actions = new List<Dictionary<int, (int, int)>>();
		bool[] nullable;
		HashSet<int>[] firstSets;
		int shiftReduce, reduceReduce;
		/// <summary>
		/// Placeholder lookahead for finding propagated lookaheads; -2 cannot clash with a symbol
		/// value.
		/// </summary>
		const int Dummy = -2;

		/// <summary>
		/// The augmented production has index prods.Count and the right side [start].
		/// </summary>
		int[] RhsOf(int p) => p == prods.Count ? new[] { start } : prods[p].Rhs;

		void BuildLalr()
		{
			int n = symName.Length;
			nullable = new bool[n];
			// FIRST sets start empty for nonterminals and as {s} for every other symbol.
			firstSets = Enumerable.Range(0, n).Select(s => kind[s] == 0 ? new HashSet<int>() : new HashSet<int> { s }).ToArray();
			// Fixed point: each production adds FIRST of its right-side symbols up to the first
			// non-nullable one, and an all-nullable or empty right side makes its left side
			// nullable. The loop repeats until a whole pass changes nothing.
			for (bool changed = true; changed; )
			{
				changed = false;
				foreach (Prod p in prods)
				{
					bool allNullable = true;
					foreach (int s in p.Rhs)
					{
						int before = firstSets[p.Lhs].Count;
						firstSets[p.Lhs].UnionWith(firstSets[s]);
						changed |= firstSets[p.Lhs].Count != before;
						if (!nullable[s]) { allNullable = false; break; }
					}
					if (allNullable && !nullable[p.Lhs]) { nullable[p.Lhs] = changed = true; }
				}
			}

			// LR(0) automaton.
			var stateOf = new Dictionary<string, int>();
			// The dot lives in the low 8 bits: item 2 * 256 + 1 is production 2 with the dot after
			// its first symbol.
			int[] k0 = { prods.Count * 256 };
			kernels.Add(k0); stateOf[string.Join(",", k0)] = 0; gotos.Add(new Dictionary<int, int>());
			// States are processed in creation order while new ones are appended, so the loop ends
			// once no new kernel appears. Identical kernels share one state because the key is the
			// sorted items joined.
			for (int st = 0; st < kernels.Count; st++)
			{
				var next = new SortedDictionary<int, SortedSet<int>>();
				foreach (int item in Closure0(kernels[st]))
				{
					int[] rhs = RhsOf(item >> 8); int dot = item & 255;
					if (dot < rhs.Length)
					{
						if (!next.TryGetValue(rhs[dot], out var k)) next[rhs[dot]] = k = new SortedSet<int>();
						// Advancing the dot is item + 1 because the dot is the low byte.
						k.Add(item + 1);
					}
				}
				foreach (var kv in next)
				{
					string key = string.Join(",", kv.Value);
					if (!stateOf.TryGetValue(key, out int target))
					{
						target = kernels.Count; stateOf[key] = target;
						kernels.Add(kv.Value.ToArray()); gotos.Add(new Dictionary<int, int>());
					}
					gotos[st][kv.Key] = target;
				}
			}

			// Lookaheads by spontaneous generation and propagation (dragon book 4.7.5).
			var la = kernels.Select(k => k.ToDictionary(i => i, i => new HashSet<int>())).ToList();
			var propagate = new Dictionary<(int, int), List<(int, int)>>();
			// The augmented item in state 0 gets the first symbol of kind End as its lookahead.
			la[0][k0[0]].Add(Array.IndexOf(kind, 3)); // the End symbol (EOF)
			// Each kernel item is closed with the Dummy lookahead. Any other lookahead reaching a
			// successor item was generated there and is added directly, while Dummy reaching it
			// means the kernel item's own lookaheads flow there, which is recorded as a link.
			for (int st = 0; st < kernels.Count; st++)
				foreach (int kItem in kernels[st])
					foreach (var kv in Closure1(new Dictionary<int, HashSet<int>> { { kItem, new HashSet<int> { Dummy } } }))
					{
						int[] rhs = RhsOf(kv.Key >> 8); int dot = kv.Key & 255;
						if (dot >= rhs.Length) continue;
						int target = gotos[st][rhs[dot]];
						foreach (int a in kv.Value)
						{
							if (a == Dummy)
							{
								if (!propagate.TryGetValue((st, kItem), out var list)) propagate[(st, kItem)] = list = new List<(int, int)>();
								list.Add((target, kv.Key + 1));
							}
							else la[target][kv.Key + 1].Add(a);
						}
					}
			// Lookaheads are copied along all recorded links until no set grows.
			for (bool changed = true; changed; )
			{
				changed = false;
				foreach (var kv in propagate)
					foreach (var to in kv.Value)
					{
						int before = la[to.Item1][to.Item2].Count;
						la[to.Item1][to.Item2].UnionWith(la[kv.Key.Item1][kv.Key.Item2]);
						changed |= la[to.Item1][to.Item2].Count != before;
					}
			}

			// Actions: 1 shift, 2 reduce, 3 goto, 4 accept (MELMEREN.Parser.Action).
			for (int st = 0; st < kernels.Count; st++)
			{
				var act = new Dictionary<int, (int, int)>();
				// Gotos become actions first: a move over a nonterminal is a goto (3), over
				// anything else a shift (1), both to the target state.
				foreach (var g in gotos[st]) act[g.Key] = (kind[g.Key] == 0 ? 3 : 1, g.Value);
				// Complete items in the LR(1) closure of the state's kernel with its lookaheads
				// give reductions, or accept (4) for the augmented rule.
				foreach (var kv in Closure1(la[st].ToDictionary(x => x.Key, x => new HashSet<int>(x.Value))))
				{
					int p = kv.Key >> 8;
					if ((kv.Key & 255) < RhsOf(p).Length) continue;
					foreach (int a in kv.Value)
					{
						var mine = p == prods.Count ? (4, 0) : (2, p);
						// On a conflict an existing shift is kept and counted. Between two
						// reductions the lower production index wins, which is the rule written
						// earlier in the grammar file.
						if (!act.TryGetValue(a, out var old)) { act[a] = mine; continue; }
						if (old.Item1 == 1) { shiftReduce++; Report("shift/reduce", st, a, "shift over " + prods[p].Text); }
						else if (old.Item1 == 2 && old.Item2 != p)
						{
							reduceReduce++;
							Report("reduce/reduce", st, a, prods[old.Item2].Text + "  vs  " + prods[p].Text);
							if (p < old.Item2) act[a] = mine;
						}
					}
				}
				actions.Add(act);
			}
			Console.WriteLine(kernels.Count + " LR states, " + prods.Count + " rules, " + shiftReduce + " shift/reduce (shift taken), " + reduceReduce + " reduce/reduce");
		}

		void Report(string what, int st, int a, string detail)
		{
			Console.WriteLine("  " + what + " in state " + st + " on " + symName[a] + ": " + detail);
		}

		/// <summary>
		/// LR(0) closure: for each item whose dot stands before a nonterminal, the dot-0 items of
		/// all that nonterminal's productions are added, each once.
		/// </summary>
		IEnumerable<int> Closure0(int[] kernel)
		{
			var result = new HashSet<int>(kernel);
			var stack = new Stack<int>(kernel);
			while (stack.Count > 0)
			{
				int item = stack.Pop();
				int[] rhs = RhsOf(item >> 8); int dot = item & 255;
				if (dot < rhs.Length && kind[rhs[dot]] == 0)
					for (int p = 0; p < prods.Count; p++)
						if (prods[p].Lhs == rhs[dot] && result.Add(p * 256)) stack.Push(p * 256);
			}
			return result;
		}

		/// <summary>
		/// LR(1) closure, done in place: for an item A ::= x . B y, B's productions get FIRST(y) as
		/// lookaheads, plus the item's own lookaheads when y is nullable. An item is pushed again
		/// whenever its set grows, so new lookaheads also reach items added earlier.
		/// </summary>
		Dictionary<int, HashSet<int>> Closure1(Dictionary<int, HashSet<int>> items)
		{
			var work = new Stack<int>(items.Keys);
			while (work.Count > 0)
			{
				int item = work.Pop();
				int[] rhs = RhsOf(item >> 8); int dot = item & 255;
				if (dot >= rhs.Length || kind[rhs[dot]] != 0) continue;
				var first = new HashSet<int>();
				bool restNullable = true;
				for (int j = dot + 1; j < rhs.Length && restNullable; j++) { first.UnionWith(firstSets[rhs[j]]); restNullable = nullable[rhs[j]]; }
				if (restNullable) first.UnionWith(items[item]);
				for (int p = 0; p < prods.Count; p++)
				{
					if (prods[p].Lhs != rhs[dot]) continue;
					if (!items.TryGetValue(p * 256, out var set)) { items[p * 256] = set = new HashSet<int>(); work.Push(p * 256); }
					int before = set.Count;
					set.UnionWith(first);
					if (set.Count != before && !work.Contains(p * 256)) work.Push(p * 256);
				}
			}
			return items;
		}
		#endregion

		/// <summary>
		/// Strings are pooled: Str returns a string's index and adds the string on first use, so
		/// repeated symbol names and edge strings are stored once.
		/// </summary>
		byte[] Write()
		{
			var strings = new List<string>();
			var stringIndex = new Dictionary<string, int>();
			int Str(string s) { if (!stringIndex.TryGetValue(s, out int i)) { i = strings.Count; strings.Add(s); stringIndex[s] = i; } return i; }
			var symNames = tableName.Select(Str).ToArray();
			var edges = new List<(int, int)>();
			// Edges are numbered globally in DFA state order, and each state keeps the indices of
			// its own edges.
			var stateEdges = dfa.Select(d => d.Edges.Select(e => { edges.Add((Str(e.Chars), e.To)); return edges.Count - 1; }).ToArray()).ToArray();
			var actionList = new List<(int, int)>();
			var actionIndex = new Dictionary<(int, int), int>();
			// Actions are pooled as well: identical (kind, operand) pairs share one index, and
			// each LR state lists its (symbol, action index) pairs sorted by symbol.
			var stateActions = actions.Select(a => a.OrderBy(x => x.Key).Select(x =>
			{
				if (!actionIndex.TryGetValue(x.Value, out int i)) { i = actionList.Count; actionList.Add(x.Value); actionIndex[x.Value] = i; }
				return (x.Key, i);
			}).ToArray()).ToArray();

			var ms = new MemoryStream();
			var w = new BinaryWriter(ms, Encoding.UTF8);
			// BinaryWriter writes each string length-prefixed in UTF-8, and the pool is followed
			// by an empty string.
			foreach (string s in strings) w.Write(s);
			w.Write("");
			w.Write((ushort)symName.Length);
			// For each symbol, in value order, its name index and kind byte are written.
			for (int i = 0; i < symName.Length; i++) { w.Write((ushort)symNames[i]); w.Write((byte)kind[i]); }
			w.Write((ushort)prods.Count);
			// Each production gets only its rule number, left side and right-side length, not the
			// right-side symbols.
			foreach (Prod p in prods) { w.Write((ushort)p.RuleIndex); w.Write((ushort)p.Lhs); w.Write((ushort)p.Rhs.Length); }
			w.Write((ushort)edges.Count);
			// Each edge is its character string's index as a short, then its target DFA state.
			foreach (var e in edges) { w.Write((short)e.Item1); w.Write((ushort)e.Item2); }
			w.Write((ushort)dfa.Count);
			for (int i = 0; i < dfa.Count; i++)
			{
				// -1 marks a state that accepts nothing.
				w.Write((short)dfa[i].Accept);
				w.Write((ushort)stateEdges[i].Length);
				foreach (int e in stateEdges[i]) w.Write((ushort)e);
			}
			w.Write((ushort)actionList.Count);
			// The operand is written only for kinds up to 3, so accept (4) takes a single byte.
			foreach (var a in actionList) { w.Write((byte)a.Item1); if (a.Item1 <= 3) w.Write((ushort)a.Item2); }
			w.Write((ushort)stateActions.Length);
			foreach (var sa in stateActions)
			{
				w.Write((ushort)sa.Length);
				foreach (var x in sa) { w.Write((ushort)x.Key); w.Write((ushort)x.Item2); }
			}
			w.Write((ushort)selects.Count);
			foreach (var s in selects)
			{
				// The symbol named by %select must have a shift or goto from state 0, and the
				// state it leads to is written under the given key.
				if (!gotos[0].TryGetValue(s.Symbol, out int st)) throw new Exception("%select: state 0 has no move over " + symName[s.Symbol]);
				w.Write((ushort)s.Key); w.Write((ushort)st);
			}
			var stateMarks = new SortedDictionary<int, int>();
			foreach (var m in marks)
			{
				int p = prods.FindIndex(x => x.RuleIndex == m.Rule);
				if (p < 0) throw new Exception("%mark: rule not in the grammar");
				// Every LR state whose LR(0) closure holds the item gets the mark; marks are
				// processed in file order, which is why a later one wins.
				for (int st = 0; st < kernels.Count; st++)
					if (Closure0(kernels[st]).Contains(p * 256 + m.Dot)) stateMarks[st] = m.Mark;
			}
			w.Write((ushort)stateMarks.Count);
			foreach (var sm in stateMarks) { w.Write((ushort)sm.Key); w.Write((ushort)sm.Value); }
			w.Write((ushort)0); // error message codes
			w.Flush();
			if (kernels.Count > ushort.MaxValue || actionList.Count > ushort.MaxValue) throw new Exception("table too large");
			return ms.ToArray();
		}
	}
}
