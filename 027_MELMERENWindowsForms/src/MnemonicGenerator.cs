namespace MELMEREN.Windows.Forms {
	using System;
	using System.Globalization;
	using System.Collections;
	using System.Windows.Forms;
	using MELMEREN.Diagnostics;
	public class MnemonicGenerator {
		private const char mnemonicChar = '&';

		// Cannot create an instance of this class.
		private MnemonicGenerator() {
		}


		// Tests whether 'value' contains a valid mnemonic pattern.
		public static bool HasMnemonic(string value) {
			if (value == null) throw new ArgumentNullException("value");
			// Only the first ampersand is examined, so "&&x" counts as an escaped ampersand with
			// no mnemonic, even if a later "&x" follows.
			int index = value.IndexOf(mnemonicChar);
			if (index == -1) return false;
			return (index + 1 < value.Length && value[index + 1] != mnemonicChar);
		}


		// Obtains the mnemonic key represented by the specified text.
		// The return value is zero if 'value' contains no valid mnemonic pattern.
		public static char GetMnemonic(string value) {
			if (value == null) throw new ArgumentNullException("value");
			int index = value.IndexOf(mnemonicChar);
			if (index == -1) return '\0';
			if (index + 1 < value.Length && value[index + 1] != mnemonicChar) {
				// Upper-cased so that "&a" and "&A" claim the same key.
				return char.ToUpper(value[index + 1], CultureInfo.CurrentCulture);
			}
			return '\0';
		}


		// Generates a distinct character mnemonics for every 'MenuItem'.
		public static void GenerateMnemonic(Menu menu) {
			if (menu == null) throw new ArgumentNullException("menu");

			// 니모닉으로 등록될 수 있는 문자는 그 영향력이 메뉴 항목에만 미친다.
			// 따라서 이미 니모닉이 등록되어 있는 문자는 같은 메뉴 항목 안에서 등록될 수 없다.
			// 이러한 제약을 강제하기 위해 메뉴 항목들을 순회하면서 가장 먼저 니모닉을 가진 것들을 모은다.
			Hashtable ht = new Hashtable();
			// First pass: visible items that already carry a mnemonic reserve their keys, and the
			// first item to claim a key keeps it.
			foreach (MenuItem menuItem in menu.MenuItems) {
				if (!menuItem.Visible) continue;
				// Separators are skipped because "-" draws a line and takes no key.
				if (menuItem.Text == "-" || !HasMnemonic(menuItem.Text)) continue;
				char mnemonic = GetMnemonic(menuItem.Text);
				if (!ht.Contains(mnemonic)) {
					ht[mnemonic] = menuItem;
				}
			}

			foreach (MenuItem menuItem in menu.MenuItems) {
				if (!menuItem.Visible) continue;
				if (menuItem.Text == "-") continue;
				// Second pass: an item without a mnemonic takes its first letter or digit not yet
				// reserved; if every one is taken, it gets no mnemonic.
				if (!HasMnemonic(menuItem.Text)) {
					// 니모닉이 없는 메뉴 항목에 대해 새로운 문자를 검색한다.
					for (int i = 0; i < menuItem.Text.Length; i++) {
						char c = menuItem.Text[i];
						if (c == mnemonicChar) continue;
						// 검색의 대상이 될 수 있는 문자는 숫자와 문자 등 일부.
						if (char.IsLetterOrDigit(c)) {
							if (!ht.Contains(char.ToUpper(c, CultureInfo.CurrentCulture))) {
								ht[char.ToUpper(c, CultureInfo.CurrentCulture)] = menuItem;
								// Inserting the ampersand at i marks the character now at i+1, the
								// one just reserved.
								menuItem.Text = menuItem.Text.Insert(i, mnemonicChar.ToString(CultureInfo.CurrentCulture));
								break;
							}
						}
					}
				}
				// Submenus get their own table, since a mnemonic only applies within one menu
				// level.
				if (menuItem.MenuItems.Count > 0) GenerateMnemonic(menuItem);
			}
		}
	} // MnemonicGenerator
} // MELMEREN.Windows.Forms
