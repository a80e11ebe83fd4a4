/*
 * Contract that decides, for each URI, whether it is filtered.
 */
using System;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    public interface IFilteringDelegate
    {
        bool IsFiltered(Uri uri);
    }
}
