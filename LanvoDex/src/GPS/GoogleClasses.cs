/*
 * Data shapes for reverse-geocoding replies, grouped in Bing, GeoNames and Google regions,
 * carrying values with no behaviour. The Bing classes expose read-only properties over private
 * fields, the GeoNames root is mapped through XmlSerializer attributes, and the Google classes use
 * settable properties with decimal coordinates.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanvoDex.GPS
{
    #region BING

    public class BingResource
    {
        BingAddress _address ;
        /// <summary>
        /// There is no setter and nothing in the class writes _address, so it stays null unless the
        /// private field is set by reflection.
        /// </summary>
        public BingAddress address { get { return _address ; }  }
    }

    public class BingAddress
    {
        string _addressLine ;
        string _adminDistrict;
        string _countryRegion;
        string _locality;
        string _postalCode;

        /// <summary>
        /// These are read-only like BingResource.address, so values arrive only if the private
        /// fields are set by reflection.
        /// </summary>
        public string addressLine { get { return _addressLine ; } }
        public string adminDistrict { get { return _adminDistrict; } }
        public string countryRegion { get { return _countryRegion; } }
        public string locality { get { return _locality; } }
        public string postalCode { get { return _postalCode; } }

    }
    #endregion

    #region GEO NAMES 

    [Serializable]
    [XmlRootAttribute("geonames")]
    public class ReverseAddress
    {
        private List<GeoCodeAddress> addressList;

        /// <summary>
        /// Each &lt;address&gt; element under the &lt;geonames&gt; root becomes one GeoCodeAddress;
        /// that class has no members, so the elements' content is not kept.
        /// </summary>
        [XmlElementAttribute("address")]
        public List<GeoCodeAddress> address
        {
            get { return addressList; }
            set { addressList = value; }
        }
    }




    public class GeoCodeAddress
    {

    }

    

    #endregion

    #region GOOGLE REVERSE GEO
    public class AddressComponents
    {
        public string long_name { get ;  set ; }
        public string short_name { get ;  set ; }
        /// <summary>
        /// This is a field, not a property, and a new object starts with an empty list rather than
        /// null.
        /// </summary>
        public List<string> types = new List<string>();
    }

    public class Geometry
    {
        Location _location ;
        public Location location { get { return _location; } set { _location = value; } }
    }

    public class Location
    {
        decimal _lat ;
        decimal _lng ;
        public decimal  lat { get { return _lat; } set { _lat = value; } }
        public decimal  lng { get { return _lng; } set { _lng = value; } }
    }
    #endregion
    
}
