using System.Text.RegularExpressions;

namespace Zalritor
{
    public static class Badwords
    {
        /// <summary>
        /// Removes every portion of the nickname that matches Game.badWordsRemovePortion, in any case.
        /// </summary>
        public static string CleanNickname(string nickname)
        {
            return Regex.Replace(nickname, Game.badWordsRemovePortion, "", RegexOptions.IgnoreCase);
        }
    }
}
