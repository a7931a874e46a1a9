// Stand-in for ProfanityFilter (ProfanityDetector): a real word-list filter; whole words, case-insensitive.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ProfanityFilter.Interfaces
{
    public interface IProfanityFilter
    {
        void AddProfanity(string profanity);
        ReadOnlyCollection<string> DetectAllProfanities(string sentence);
        string CensorString(string sentence);
    }
}

namespace ProfanityFilter
{
    public class ProfanityBase
    {
        /// <summary>
        /// The built-in list here is only these few words, so a sentence the library would flag can
        /// pass through unchanged; ProfanityDetector ships a far longer default list.
        /// </summary>
        private static readonly string[] DefaultList =
        {
            "fuck", "fucking", "motherfucker", "shit", "bullshit", "bitch", "cunt", "asshole", "bastard",
            "dick", "cock", "pussy", "piss", "wanker", "twat", "slut", "whore", "prick", "bollocks"
        };

        protected readonly List<string> Profanities = new List<string>();

        public ProfanityBase()
        {
            foreach (var word in DefaultList) AddProfanity(word);
        }

        public void AddProfanity(string profanity)
        {
            if (string.IsNullOrWhiteSpace(profanity)) throw new ArgumentNullException(nameof(profanity));
            var word = profanity.Trim();
            if (!Profanities.Any(p => string.Equals(p, word, StringComparison.OrdinalIgnoreCase))) Profanities.Add(word);
        }
    }

    public class ProfanityFilter : ProfanityBase, Interfaces.IProfanityFilter
    {
        private static Regex WordRegex(string word) =>
            new Regex(@"(?<![\p{L}\p{N}])" + Regex.Escape(word) + @"(?![\p{L}\p{N}])", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public ReadOnlyCollection<string> DetectAllProfanities(string sentence)
        {
            var found = new List<string>();
            if (string.IsNullOrEmpty(sentence)) return found.AsReadOnly();
            foreach (var word in Profanities)
                if (WordRegex(word).IsMatch(sentence)) found.Add(word);
            return found.AsReadOnly();
        }

        public string CensorString(string sentence)
        {
            if (string.IsNullOrEmpty(sentence)) return sentence;
            var result = sentence;
            foreach (var word in DetectAllProfanities(sentence).OrderByDescending(w => w.Length))
                result = WordRegex(word).Replace(result, m => Censor(m.Value));
            return result;
        }

        private static string Censor(string word)
        {
            var sb = new StringBuilder(word.Length);
            foreach (var c in word) sb.Append(char.IsLetterOrDigit(c) ? '*' : c);
            return sb.ToString();
        }
    }
}
