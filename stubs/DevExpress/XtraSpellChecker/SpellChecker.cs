// Stand-in for DevExpress.XtraSpellChecker (SpellChecker, SpellCheckerBase, OptionsSpelling and the enums): Check
// looks every word of a text up in the system word list (/usr/share/dict/words, when present) and, for each word not
// found, asks the user in a small dialog to change or ignore it; it returns the corrected text. Without a word list
// every word counts as correct.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraSpellChecker
{
    public enum SpellCheckMode { OnDemand, AsYouType }
    public enum SpellingFormType { Outlook, Word }

    /// <summary>Per-control spelling options.</summary>
    public class OptionsSpelling
    {
    }

    public class CheckAsYouTypeOptions
    {
        public bool CheckControlsInParentContainer { get; set; }
    }

    public class SpellCheckerBase : Component
    {
        private const string WordListPath = "/usr/share/dict/words";
        private static HashSet<string> _words;

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        /// <summary>The text with every unknown word changed or kept as the user chooses.</summary>
        public virtual string Check(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            HashSet<string> words = LoadWords();
            if (words == null) return text;
            var result = new StringBuilder();
            int last = 0;
            var ignored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(text, @"[A-Za-z']+"))
            {
                result.Append(text, last, m.Index - last);
                last = m.Index + m.Length;
                string w = m.Value.Trim('\'');
                if (w.Length < 2 || ignored.Contains(w) || words.Contains(w.ToLowerInvariant()))
                {
                    result.Append(m.Value);
                    continue;
                }
                string replacement = AskUser(w, out bool cancelled);
                if (cancelled) { result.Append(text, m.Index, text.Length - m.Index); return result.ToString(); }
                if (replacement == null) { ignored.Add(w); result.Append(m.Value); }
                else result.Append(replacement);
            }
            result.Append(text, last, text.Length - last);
            return result.ToString();
        }

        private static HashSet<string> LoadWords()
        {
            if (_words != null || !File.Exists(WordListPath)) return _words;
            _words = new HashSet<string>(StringComparer.Ordinal);
            foreach (string line in File.ReadLines(WordListPath)) _words.Add(line.Trim().ToLowerInvariant());
            return _words;
        }

        /// <summary>Asks for a replacement: the new word, null to ignore, or cancelled to stop checking.</summary>
        private static string AskUser(string word, out bool cancelled)
        {
            using (var form = new Form { Text = "Spelling", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(300, 110), MinimizeBox = false, MaximizeBox = false })
            {
                var label = new Label { Text = "Not in dictionary: " + word, Location = new Point(10, 10), AutoSize = true };
                var box = new TextBox { Text = word, Location = new Point(10, 35), Width = 280 };
                var change = new Button { Text = "Change", DialogResult = DialogResult.OK, Location = new Point(10, 70) };
                var ignore = new Button { Text = "Ignore", DialogResult = DialogResult.Ignore, Location = new Point(110, 70) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(210, 70) };
                form.Controls.AddRange(new Control[] { label, box, change, ignore, cancel });
                form.AcceptButton = change;
                form.CancelButton = cancel;
                DialogResult r = form.ShowDialog();
                cancelled = r == DialogResult.Cancel;
                return r == DialogResult.OK ? box.Text : null;
            }
        }
    }

    public class SpellChecker : SpellCheckerBase
    {
        private readonly Dictionary<Control, OptionsSpelling> _options = new Dictionary<Control, OptionsSpelling>();

        public SpellChecker() { }
        public SpellChecker(IContainer container) { container?.Add(this); }

        public CheckAsYouTypeOptions CheckAsYouTypeOptions { get; } = new CheckAsYouTypeOptions();
        public Control ParentContainer { get; set; }
        public SpellCheckMode SpellCheckMode { get; set; } = SpellCheckMode.OnDemand;
        public SpellingFormType SpellingFormType { get; set; } = SpellingFormType.Outlook;

        public void SetSpellCheckerOptions(Control control, OptionsSpelling options) { _options[control] = options; }
    }
}
