namespace Velneto.RISr2.r2Common.ControlIntercept
{
    /// <summary>
    /// Gives a user-visible text in the configured language. No translations are configured in
    /// this build, so each text is its own translation.
    /// </summary>
    public static class GUIIntercept
    {
        public static string ApplyTranslation(string text)
        {
            return text;
        }
    }
}
