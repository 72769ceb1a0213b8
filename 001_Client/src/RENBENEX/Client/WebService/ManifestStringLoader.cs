// Stand-in for the code's hidden-string loader, whose strings are kept from the reader. It decodes
// nothing and holds no text: GetString gives back the id's own text, so that its callers, the
// change events of the web service's data contracts, run.
namespace RENBENEX.Client.WebService {
    
    
    internal static class ManifestStringLoader {
        
        internal static string GetString(int id) {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
