/*
 * Holds the BingResource items of one resource set as a public list field.
 */
using System.Collections.Generic;

namespace LanvoDex.GPS
{
    public class BingResourceSets
    {
        public List<BingResource> resources;
    }
}
