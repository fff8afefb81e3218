/*
 * Holds one postal address with its coordinates as a serializable value object. Only Longitude,
 * Latitude, City, Street and Placeid can be read back. ZIP, State, Country and Name are write-only
 * and kept in private fields, and Country is normalized as it is set.
 */
using System;

namespace LanvoDex
{

    [Serializable]
    public class Address
    {
        public Double Longitude
        {
            get
            {
                return this.mLongitude;
            }
            set
            {
                this.mLongitude = value;
            }
        }

        public Double Latitude
        {
            get
            {
                return this.mLatitude;
            }
            set
            {
                this.mLatitude = value;
            }
        }

        public String ZIP
        {
            set
            {
                this.mZIP = value;
            }
        }

        public String State
        {
            set
            {
                this.mState = value;
            }
        }

        public String City
        {
            get
            {
                return this.mCity;
            }
            set
            {
                this.mCity = value;
            }
        }

        public String Country
        {
            set
            {
                // Null, "US" and "United States" in any letter case are all stored as "USA". Other
                // values are kept as given, so "us" becomes "USA" but "U.S." does not.
                if (value == null || (value.ToUpper() == "US" || value.ToUpper() == "UNITED STATES"))
                {
                    value = "USA";
                }
                this.mCountry = value;
            }
        }

        public String Street
        {
            get
            {
                return this.mStreet;
            }
            set
            {
                this.mStreet = value;
            }
        }

        public String Name
        {
            set
            {
                this.mName = value;
            }
        }

        public String Placeid { get; set; }

        public String ShortAddress
        {
            get
            {
                // Missing parts format as empty text: Street "A" with City null gives "A, ".
                return (string.Format("{0}, {1}", Street, City));
            }
        }

        public Address()
        {
        }

 

        
        private string mName;

        private string mStreet;

        private string mCountry;

        private string mCity;

        private string mState;

        private string mZIP;

        private double mLatitude;

        private double mLongitude;
    }

}
