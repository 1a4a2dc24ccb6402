/*
 * Two compatibility targets, mail and HTML5, with Mail as the zero default.
 */
using System.Security.Cryptography;
using System.Web;
using HttpRequest = System.Web.HttpRequest;

namespace CustomerShop.Domain.Areas.Localization.Extensions
{
    public enum Compability
    {
        Mail = 0,
        Html5
    }
}
