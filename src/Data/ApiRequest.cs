/*
 * Lists the request kinds that ZenveliaApi.ExecuteApi turns into server calls.
 */
namespace Zenvelia.Data
{
    public class ApiRequest
    {
        public enum Type
        {
            Capabilities, FileSharing, SetExpiration, PublicUpload, GetLogo
        }
    }
}
