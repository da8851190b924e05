// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win.AppStyling.Runtime
{
    /// <summary>
    /// A style library. The stand-in has no style manager and no style files, so loading leaves
    /// the library empty and StyleSets.Exists answers false: callers fall back to their own colours.
    /// </summary>
    public class ApplicationStyleLibrary
    {
        public ApplicationStyleLibrary()
        {
            StyleSets = new StyleSetCollection();
        }

        public StyleSetCollection StyleSets { get; private set; }

        /// <summary>Loads the library that the application's style manager uses: none here.</summary>
        public void LoadFromStyleManager()
        {
        }
    }
}
