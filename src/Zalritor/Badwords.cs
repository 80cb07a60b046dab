using System.Text.RegularExpressions;

namespace Zalritor
{
    public static class Badwords
    {
        /// <summary>
        /// Removes every portion of the nickname that matches Game.badWordsRemovePortion, in any case,
        /// and every '~', the separator of the login reply nickname~xp~status.
        /// </summary>
        public static string CleanNickname(string nickname)
        {
            return Regex.Replace(nickname, Game.badWordsRemovePortion, "", RegexOptions.IgnoreCase).Replace("~", "");
        }
    }
}
