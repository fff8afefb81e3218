/*
 * Top level holding the list of BingResourceSets as a public field.
 */
using System.Collections.Generic;

namespace LanvoDex.GPS
{
    public class BingReverseGeoCodeDetail
    {
        public List<BingResourceSets> resourceSets;
    }
}
