/*
 * Memoized recursive-descent parser: it loads a grammar text into Rule and Item objects and
 * matches the global word list against them, starting from the root rule. Init loads the grammar
 * through LoadGrammar, which fills RuleList, KeepWords and RootRule; these are shared by every
 * later ParseWords call. ParseWords resets the per-parse state and matches ordered alternatives
 * through MatchRule, MatchItem and MatchOne. %BINARY rules are parsed by precedence climbing,
 * using operator levels from PRI. Matches return indices into Nodes, where word indices double as
 * node indices, and MatchRule memoizes failures per rule and position as well as successes.
 */
using System;
using System.Collections.Generic;
using n_OS;
using i_Compiler;
using n_ParseNet_inside;

namespace n_ParseNet
{
	/// <summary>
	/// 语法分析器。
	/// 
	/// 按语法表 compiler\grammar.lst 把单词列表分析为语法树节点表 NodeSet:
	/// 前 单词数 个节点是终结词 (节点序号=单词序号), 其后是规则节点, 最后一个节点是根节点。
	/// 节点 [0] 为名称, [1..] 为各项的单词序号或节点序号, 缺省项为 "-1"。
	/// </summary>
	public static class ParseNet
	{
		/// <summary>
		/// 语法树节点表
		/// </summary>
		public static string[][] NodeSet;
		/// <summary>
		/// 节点个数, 根节点为 NodeSet[Length-1]
		/// </summary>
		public static int Length;
		/// <summary>
		/// 分析出错时出错的单词序号和说明
		/// </summary>
		public static int ErrorIndex;
		public static string ErrorMessage;
		
		//语法项种类
		const int 单词 = 0, 规则 = 1, 类别 = 2, 空位 = 3, 空列表 = 4;
		
		/// <summary>
		/// Built by GetItem from one grammar token; Kind decides how MatchOne tests it, and Repeat
		/// decides how MatchItem wraps it.
		/// </summary>
		class Item
		{
			public int Kind;
			public string Text;
			public Rule Sub;
			public char Repeat;		//' ' '?' '*' '+'
			public bool Comma;		//逗号分隔的列表
			public bool Hidden;		//不记入节点
		}
		/// <summary>
		/// ID is the registration order and part of the memo key; when Operand is set, MatchRule
		/// ignores Alts.
		/// </summary>
		class Rule
		{
			public int ID;
			public string Name;
			public List<Item[]> Alts = new List<Item[]>();
			public Item Operand;	//%BINARY 的运算项
		}
		
		static Dictionary<string,Rule> RuleList;
		static Rule RootRule;
		static Dictionary<string,bool> KeepWords;
		
		//分析时的状态
		static string[] Words;
		/// <summary>
		/// Maps each matching position to a word index, so words starting with "@" are invisible to
		/// the grammar yet keep their own indices in the node table.
		/// </summary>
		static int[] Pos;		//去掉 @ 前置符号后的单词序号
		static List<string[]> Nodes;
		/// <summary>
		/// Key is rule ID * 1000000 + position; the value packs result+2 above bit 28 and the next
		/// position below it.
		/// </summary>
		static Dictionary<long,long> Memo;
		/// <summary>
		/// Largest position at which a literal-word or class test failed; it places the error when
		/// parsing fails.
		/// </summary>
		static int Furthest;
		
		/// <summary>
		/// 载入运算优先级表和语法表
		/// </summary>
		public static void Init()
		{
			PRI.Init();
			LoadGrammar(Compiler.OpenCompileFile("compiler" + OS.PATH_S + "grammar.lst"));
		}
		
		/// <summary>
		/// 载入语法表文本
		/// </summary>
		public static void LoadGrammar(string Text)
		{
			RuleList = new Dictionary<string,Rule>();
			KeepWords = new Dictionary<string,bool>();
			RootRule = null;
			// Everything from a line starting "<end>" onward is ignored.
			int End = Text.IndexOf("\n<end>");
			if(End != -1) {
				Text = Text.Remove(End);
			}
			List<string> Lines = new List<string>();
			foreach(string L in Text.Replace("\r","").Split('\n')) {
				string Line = L;
				// "<<<<" starts a comment, and a line starting "| " continues the previous rule
				// with more alternatives.
				int c = Line.IndexOf("<<<<");
				if(c != -1) {
					Line = Line.Remove(c);
				}
				Line = Line.Trim(' ','\t');
				if(Line == "") {
					continue;
				}
				if(Line.StartsWith("| ") && Lines.Count > 0) {
					Lines[Lines.Count-1] += " " + Line;
				}
				else {
					Lines.Add(Line);
				}
			}
			//先登记全部规则名称
			foreach(string Line in Lines) {
				// Every line must contain " = ". All names are registered first, so GetItem can
				// recognise rules defined further down. The root is the first rule whose name
				// starts with "@".
				string Name = Line.Remove(Line.IndexOf(" = "));
				Rule r = new Rule();
				r.ID = RuleList.Count;
				r.Name = Name;
				RuleList[Name] = r;
				if(RootRule == null && Name.StartsWith("@")) {
					RootRule = r;
				}
			}
			foreach(string Line in Lines) {
				int e = Line.IndexOf(" = ");
				Rule r = RuleList[Line.Remove(e)];
				string Body = Line.Remove(0,e + 3);
				// This rule is not matched as grammar; its words fill KeepWords, which %ID
				// refuses.
				if(r.Name == "保留字") {
					foreach(string w in Body.Split(' ')) {
						KeepWords[w] = true;
					}
					continue;
				}
				// "%BINARY X" makes X the operand item, and the rule gets no alternatives.
				if(Body.StartsWith("%BINARY ")) {
					r.Operand = GetItem(Body.Remove(0,8).Trim(' '));
					continue;
				}
				// Padding with spaces lets the first and last alternatives split on " | " like the
				// middle ones, so "a b | c" yields [a b] and [c].
				foreach(string Alt in (" " + Body + " ").Split(new string[]{" | "},StringSplitOptions.None)) {
					List<Item> Items = new List<Item>();
					foreach(string t in Alt.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries)) {
						Items.Add(GetItem(t));
					}
					r.Alts.Add(Items.ToArray());
				}
			}
		}
		
		static Item GetItem(string t)
		{
			Item it = new Item();
			it.Repeat = ' ';
			// Each prefix and suffix is removed only when text remains, so "^", "?" and "+" on
			// their own stay literal words; "x+," means a comma-separated list of one or more x.
			if(t.Length > 1 && t[0] == '^') {
				it.Hidden = true;
				t = t.Remove(0,1);
			}
			if(t.Length > 2 && t.EndsWith("+,")) {
				it.Repeat = '+';
				it.Comma = true;
				t = t.Remove(t.Length-2);
			}
			else if(t.Length > 1 && (t.EndsWith("?") || t.EndsWith("*") || t.EndsWith("+"))) {
				it.Repeat = t[t.Length-1];
				t = t.Remove(t.Length-1);
			}
			it.Text = t;
			// Rule names take precedence over the % forms, and any other token is a literal word
			// compared by its text.
			if(RuleList.ContainsKey(t)) {
				it.Kind = 规则;
				it.Sub = RuleList[t];
			}
			else if(t == "%NONE") {
				it.Kind = 空位;
			}
			else if(t == "%LIST0") {
				it.Kind = 空列表;
			}
			else if(t.StartsWith("%") && t.Length > 1) {
				it.Kind = 类别;
			}
			else {
				it.Kind = 单词;
			}
			return it;
		}
		
		/// <summary>
		/// 分析 WordList 中的单词, 错误写入 ET
		/// </summary>
		public static void Parse()
		{
			int n = n_WordList.WordList.GetLength();
			string[] w = new string[n];
			for(int i = 0; i < n; i++) {
				w[i] = n_WordList.WordList.GetWord(i);
			}
			// Only the first parse error is reported.
			if(!ParseWords(w)) {
				n_ET.ET.WriteParseError(ErrorIndex,ErrorMessage);
			}
		}
		
		/// <summary>
		/// 分析给定的单词序列 (最后一个单词为 "*结束"), 成功时返回 true 并填好 NodeSet/Length,
		/// 失败时返回 false, 出错位置在 ErrorIndex, 说明在 ErrorMessage
		/// </summary>
		public static bool ParseWords(string[] vWords)
		{
			Words = vWords;
			List<int> p = new List<int>();
			// Words starting with "@" are left out of matching; Pos keeps the indices of the rest.
			for(int i = 0; i < Words.Length; i++) {
				if(!Words[i].StartsWith("@")) {
					p.Add(i);
				}
			}
			Pos = p.ToArray();
			Nodes = new List<string[]>();
			// One placeholder node per word makes each word's node index equal its word index, so
			// one integer field can point at either a word or a rule node.
			for(int i = 0; i < Words.Length; i++) {
				Nodes.Add(new string[]{ "@终结词" });
			}
			Memo = new Dictionary<long,long>();
			Furthest = 0;
			ErrorIndex = -1;
			ErrorMessage = null;
			
			int Next = 0;
			int Root = MatchRule(RootRule,0,ref Next);
			// On failure, or when words remain after the root, the error goes to the furthest
			// failed position, clamped to the last word.
			if(Root < 0 || Next != Pos.Length) {
				int k = Furthest < Pos.Length ? Furthest : Pos.Length - 1;
				ErrorIndex = k < 0 ? 0 : Pos[k];
				// If that word is the end marker "*结束", the input stopped early, so the word
				// before it is reported instead.
				if(Words[ErrorIndex] == "*结束") {
					ErrorIndex = k > 0 ? Pos[k-1] : 0;
					ErrorMessage = "语法错误, 程序不完整 (缺少结尾部分)";
				}
				else {
					ErrorMessage = "语法错误, 不能识别的单词: " + Words[ErrorIndex];
				}
				NodeSet = Nodes.ToArray();
				Length = NodeSet.Length;
				return false;
			}
			//根节点放在最后
			Nodes.Add(Nodes[Root]);
			NodeSet = Nodes.ToArray();
			Length = NodeSet.Length;
			return true;
		}
		
		//匹配一条规则, 成功返回结果 (节点序号/单词序号/-1), 失败返回 -2
		static int MatchRule(Rule r,int k,ref int Next)
		{
			long Key = (long)r.ID * 1000000 + k;
			long m;
			// Cached results decode back exactly: a failure is stored with 0 in the high part and
			// returns -2, while an absent item stored as 1 returns -1.
			if(Memo.TryGetValue(Key,out m)) {
				Next = (int)(m & 0xFFFFFFF);
				return (int)(m >> 28) - 2;
			}
			int Result = -2;
			Next = k;
			// A lone operand is wrapped in "@表达式", so the result is either an operator node or an
			// expression node.
			if(r.Operand != null) {
				Result = MatchBinary(r,k,0,ref Next);
				if(Result >= 0 && Nodes[Result][0] != "@双目运算符") {
					Result = AddNode(new string[]{ "@表达式", Result.ToString() });
				}
			}
			else {
				// Alternatives are tried in order and the first full match wins; later
				// alternatives are not tried, even if they would consume more words.
				foreach(Item[] Alt in r.Alts) {
					List<string> Fields = new List<string>();
					Fields.Add(r.Name);
					int j = k;
					bool OK = true;
					foreach(Item it in Alt) {
						int v = MatchItem(it,j,ref j);
						if(v == -2) {
							OK = false;
							break;
						}
						// Hidden items must still match, but they add no field.
						if(!it.Hidden) {
							Fields.Add(v.ToString());
						}
					}
					if(!OK) {
						continue;
					}
					Next = j;
					// Only rules named with "@" create nodes; other rules pass on the value of
					// their first visible item and so act as groupings.
					if(r.Name.StartsWith("@")) {
						Result = AddNode(Fields.ToArray());
					}
					else {
						Result = int.Parse(Fields[1]);
					}
					break;
				}
			}
			// On failure Next returns to k, so callers see no words consumed.
			if(Result == -2) {
				Next = k;
			}
			Memo[Key] = ((long)(Result + 2) << 28) | (long)Next;
			return Result;
		}
		
		//按优先级组成双目运算, 赋值类运算为右结合
		static int MatchBinary(Rule r,int k,int MinLevel,ref int Next)
		{
			// In "a - b - c", the right side of the first "-" is parsed with MinLevel one above
			// its level and stops before the second "-". The loop then builds (a-b) and then
			// ((a-b)-c).
			int j = k;
			int Left = MatchItem(r.Operand,j,ref j);
			if(Left < 0) {
				return -2;
			}
			while(j < Pos.Length) {
				string Oper = Words[Pos[j]];
				int Level = PRI.GetPRI(Oper);
				if(Level < 0 || Level < MinLevel) {
					break;
				}
				// "->" and assignment-like operators are right-associative, because their right
				// side is parsed at the same level; "a = b = c" becomes a = (b = c). ==, !=, <=
				// and >= are excluded.
				bool isRight = Oper == "->" || (Oper.EndsWith("=") && Oper != "==" && Oper != "!=" && Oper != "<=" && Oper != ">=");
				int j2 = j + 1;
				int Right = MatchBinary(r,j2,isRight ? Level : Level + 1,ref j2);
				// When no operand follows, the operator stays unconsumed and the expression ends
				// before it.
				if(Right < 0) {
					break;
				}
				// Field 2 is the operator's word index.
				Left = AddNode(new string[]{ "@双目运算符", Left.ToString(), Pos[j].ToString(), Right.ToString() });
				j = j2;
			}
			Next = j;
			return Left;
		}
		
		//匹配一项 (含可选和列表), 成功返回结果, 失败返回 -2
		static int MatchItem(Item it,int k,ref int Next)
		{
			Next = k;
			if(it.Repeat == ' ') {
				return MatchOne(it,k,ref Next);
			}
			// A missing optional item yields -1 and consumes nothing.
			if(it.Repeat == '?') {
				int v = MatchOne(it,k,ref Next);
				if(v == -2) {
					Next = k;
					return -1;
				}
				return v;
			}
			List<string> Fields = new List<string>();
			Fields.Add("@列表");
			int j = k;
			while(true) {
				int j2 = j;
				// After the first element of a comma list, each further element must follow a ",";
				// the comma's word index is stored between elements, and a trailing comma is left
				// unconsumed.
				if(it.Comma && Fields.Count > 1) {
					if(j2 >= Pos.Length || Words[Pos[j2]] != ",") {
						break;
					}
					j2++;
				}
				int v = MatchOne(it,j2,ref j2);
				// The loop stops when an element consumes nothing, so a repeated item that can
				// match empty cannot loop forever.
				if(v == -2 || j2 == j) {
					break;
				}
				if(it.Comma && Fields.Count > 1) {
					Fields.Add(Pos[j].ToString());
				}
				Fields.Add(v.ToString());
				j = j2;
			}
			// "+" needs at least one element, while "*" can return an empty "@列表" node.
			if(it.Repeat == '+' && Fields.Count == 1) {
				return -2;
			}
			Next = j;
			return AddNode(Fields.ToArray());
		}
		
		static int MatchOne(Item it,int k,ref int Next)
		{
			Next = k;
			switch(it.Kind) {
				// %NONE and %LIST0 always succeed without consuming any word.
				case 空位:
					return -1;
				case 空列表:
					return AddNode(new string[]{ "@列表" });
				case 规则:
					return MatchRule(it.Sub,k,ref Next);
			}
			if(k >= Pos.Length) {
				return -2;
			}
			string w = Words[Pos[k]];
			bool OK;
			if(it.Kind == 单词) {
				OK = w == it.Text;
			}
			else {
				OK = isClass(it.Text,w);
			}
			if(!OK) {
				// Only literal-word and class failures move Furthest; rule failures are made of
				// these.
				if(k > Furthest) {
					Furthest = k;
				}
				return -2;
			}
			Next = k + 1;
			// The word index returned here is also that word's placeholder node index.
			return Pos[k];
		}
		
		static bool isClass(string Class,string w)
		{
			// The end marker never matches a class, so even %WORD cannot consume it.
			if(w == "*结束" || w.Length == 0) {
				return false;
			}
			switch(Class) {
				case "%ID":
					// %ID rejects reserved words and words starting with '#'; %NAME uses
					// isLetterOrNumber and also rejects a leading '#'.
					return n_CharType.CharType.isLetter(w[0]) && w[0] != '#' && !KeepWords.ContainsKey(w);
				case "%NAME":
					return n_CharType.CharType.isLetterOrNumber(w[0]) && w[0] != '#';
				case "%NUM":
					return n_CharType.CharType.isNumber(w[0]);
				case "%STR":
					return w[0] == '"';
				case "%CHAR":
					return w[0] == '\'';
				case "%WORD":
					return true;
			}
			return false;
		}
		
		static int AddNode(string[] Node)
		{
			Nodes.Add(Node);
			return Nodes.Count - 1;
		}
	}
}
