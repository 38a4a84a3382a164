/*
 * Turns a URL into a metadata token plus its library name.
 */
namespace DotNetResolver.Plugins
{
    public interface IUrlConverter
    {
        uint UrlToMetaDataToken(string url, out string library);
    }
}
