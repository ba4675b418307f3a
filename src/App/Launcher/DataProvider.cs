/*
 * Gives each user-interface text a fixed key. Every method is a stateless expression that returns
 * a string literal spelled exactly like the method's own name, so a call and the key it yields
 * always match. Nothing is stored or computed, and no call can return null or an empty string.
 * With no state, the methods can be called from anywhere and in any order.
 */
namespace App.Launcher
{
    /// <summary>
    /// The hidden user-interface strings: each member returns its own name as an opaque key.
    /// </summary>
    public static class DataProvider
    {
        /// <summary>
        /// The descriptive members come first, in alphabetical order. Each key's text is the member
        /// name itself, so renaming a member means changing its literal too, or the two will no
        /// longer match.
        /// </summary>
        public static string GetCurrentProfile() => "GetCurrentProfile";
        public static string GetErrorMessage() => "GetErrorMessage";
        public static string GetMessageBody() => "GetMessageBody";
        public static string GetMessageTitle() => "GetMessageTitle";
        public static string GetPageDescription() => "GetPageDescription";
        public static string GetPageFooter() => "GetPageFooter";
        public static string GetPageImagePath() => "GetPageImagePath";
        public static string GetPageTitle() => "GetPageTitle";
        public static string GetPlayerName() => "GetPlayerName";
        public static string GetWarningMessage() => "GetWarningMessage";
        /// <summary>
        /// The short-named members follow the same pattern and the same alphabetical order. Their
        /// keys are returned as they stand and carry nothing beyond their own spelling here.
        /// </summary>
        public static string ayh() => "ayh";
        public static string ayi() => "ayi";
        public static string ayj() => "ayj";
        public static string ayk() => "ayk";
        public static string ayl() => "ayl";
        public static string aym() => "aym";
        public static string ayn() => "ayn";
        public static string ayo() => "ayo";
        public static string ayp() => "ayp";
        public static string ayq() => "ayq";
        public static string ayr() => "ayr";
        public static string ays() => "ays";
        public static string ayt() => "ayt";
        public static string ayu() => "ayu";
        public static string ayv() => "ayv";
        public static string ayw() => "ayw";
        public static string ayx() => "ayx";
        public static string ayy() => "ayy";
        public static string ayz() => "ayz";
        public static string aza() => "aza";
        public static string azb() => "azb";
        /// <summary>
        /// Each literal is interned, so repeated calls return the same string instance rather than
        /// building a new one.
        /// </summary>
        public static string aze() => "aze";
        public static string azf() => "azf";
        public static string azh() => "azh";
        public static string azo() => "azo";
        public static string azr() => "azr";
        public static string azt() => "azt";
        public static string azw() => "azw";
        public static string azy() => "azy";
        public static string azz() => "azz";
        public static string bab() => "bab";
        public static string bac() => "bac";
        public static string bad() => "bad";
        public static string bae() => "bae";
        public static string baf() => "baf";
        public static string baj() => "baj";
        public static string bal() => "bal";
        public static string bam() => "bam";
        public static string ban() => "ban";
        public static string bao() => "bao";
        public static string bap() => "bap";
        public static string bas() => "bas";
        public static string bau() => "bau";
        public static string bav() => "bav";
        public static string baw() => "baw";
        public static string bax() => "bax";
        public static string baz() => "baz";
        public static string bbb() => "bbb";
        public static string bbc() => "bbc";
        public static string bbd() => "bbd";
        public static string bbf() => "bbf";
        public static string bbg() => "bbg";
        public static string bbk() => "bbk";
        public static string bbp() => "bbp";
        public static string bbq() => "bbq";
        public static string bbr() => "bbr";
        public static string bbs() => "bbs";
        public static string bbt() => "bbt";
        public static string bbu() => "bbu";
        public static string bbw() => "bbw";
        public static string bby() => "bby";
        public static string bbz() => "bbz";
        public static string bca() => "bca";
        public static string bcc() => "bcc";
        public static string bcd() => "bcd";
        public static string bce() => "bce";
        public static string bcg() => "bcg";
        public static string bck() => "bck";
        public static string bcl() => "bcl";
        public static string bco() => "bco";
        public static string bcp() => "bcp";
        public static string bcq() => "bcq";
        public static string bcr() => "bcr";
        public static string bcs() => "bcs";
        public static string bct() => "bct";
        public static string bcu() => "bcu";
        /// <summary>
        /// Every key is unique because each one equals a distinct member name. A new member keeps
        /// keys from colliding by following the same rule.
        /// </summary>
        public static string bda() => "bda";
        public static string bdc() => "bdc";
    }
}
