// Replacement for the MimeMapping package's MimeUtility.GetMimeMapping, handing on to the served
// MimeTypesMap package.
namespace MimeMapping
{
    public static class MimeUtility
    {
        public static string GetMimeMapping(string fileName)
        {
            return HeyRed.Mime.MimeTypesMap.GetMimeType(fileName);
        }
    }
}
