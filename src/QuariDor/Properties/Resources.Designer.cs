using System.IO;

namespace QuariDor.Properties {
    /// <summary>
    /// Text resources embedded in the add-in's assembly.
    /// </summary>
    internal sealed class Resources {

        private Resources() {
        }

        /// <summary>
        /// The ribbon's custom UI XML.
        /// </summary>
        internal static string JudgmentRibbon {
            get {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("QuariDor.Resources.JudgmentRibbon.xml"))
                using (var reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
